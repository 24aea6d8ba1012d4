/*
 * Holds the fields of an OAuth 2 token response under their snake_case JSON names, so Newtonsoft
 * can bind them with no attributes.
 */
using BribeVia.Repository;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BribeVia.Service;

namespace BribeVia
{
    public class Token
    {
        public string access_token
        {
            set; get;
        }
        public int expires_in
        {
            set; get;
        }
        public string token_type
        {
            set;
            get;
        }
        public string scope
        {
            get;
            set;
        }
        public string refresh_token
        {
            get; set;
        }
    }
}
