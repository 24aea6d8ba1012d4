/*
 * Pages through outfits from the json/outfits endpoint, optionally filtered to one user, and
 * appends each page to Outfits. LoadMoreItems advances the shared state in CurrentPageValue,
 * CanLoadMoreItems and Outfits, and ClearAllItems resets it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BribeVia.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace BribeVia.Service
{
	public class OutfitLoader
	{
        public List<Outfit> Outfits { get; private set; }
        public bool CanLoadMoreItems { get; private set; }
        public bool IsBusy { get; set; }
        public int CurrentPageValue { get; set; }
        public string UrlBase { get; private set; }

        private string _url;
        private string _urlExtra;

        public OutfitLoader()
        {
            // Starting at -1 makes the first pre-incremented request ask for page 0.
            CurrentPageValue = -1;
            CanLoadMoreItems = true;
            Outfits = new List<Outfit>();
            UrlBase = "json/outfits";
        }

        public OutfitLoader(User user) : this()
        {
            // Without this constructor _urlExtra stays null, which string concatenation treats as
            // empty; with user 5, page 0 and 10 per page the URL is
            // json/outfits?limit=10&page=0&user=5.
            _urlExtra = "&user=" + user.Id;
        }

        public async Task LoadMoreItems(int itemsPerPage)
        {
            try
            {
                // The page is advanced before the download; a failed request steps it back, so
                // that page is asked for again next time.
                _url = UrlBase + "?limit="+itemsPerPage.ToString()+"&page=" + (++CurrentPageValue) + _urlExtra;
                
                IsBusy = true;

                String data = await Util.DownloadItems(_url);
            
                JObject obj = JObject.Parse(data);
                JToken items = obj["outfits"];
                
                foreach (JToken outfit in items.Children().ToList()) 
                {
                    Outfit newOutfit = JsonConvert.DeserializeObject<Outfit>(outfit.ToString());
                    Outfits.Add(newOutfit);
                }
                
                int totalPages = JsonConvert.DeserializeObject<int>(obj["total_pages"].ToString());
                // Pages are zero-based: with total_pages 3, loading page 2 gives 2 >= 2 and stops
                // further loads.
                if(CurrentPageValue >= totalPages - 1)
                    CanLoadMoreItems = false;
                
                IsBusy = false;
            }
            catch (Exception)
            {
                // Outfits added before a later failure, such as a missing total_pages, stay in the
                // list while the page is retried.
                CurrentPageValue--;
                IsBusy = false;
            }
		}

        public void ClearAllItems()
        {
            CurrentPageValue = -1;
            CanLoadMoreItems = true;
            // A new list replaces the old one, so references to the previous list keep their
            // items.
            Outfits = new List<Outfit>();
        }
	}
}
