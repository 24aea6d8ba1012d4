/*
 * Holds an id, a name and an email as settable strings.
 */
namespace BribeVia.Repository
{
    public class FacebookResult
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
