/*
 * Pages a user's favorites into ItemCards, turning each entry into an Outfit or a ProductItem.
 * LoadMoreItems asks for the next page for the user given to the constructor, sets IsBusy around
 * the request and stops paging after a short page. CurrentPageValue starts at -1, so the first
 * call asks for page 0.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BribeVia.Service;
using Newtonsoft.Json.Linq;
using BribeVia.Repository;
using Newtonsoft.Json;
using System.Linq;

namespace BribeVia.Service
{
    public class FavoriteLoader
    {
        string _url = null;
        User _user = null;

        public List<object> ItemCards
        {
            get;
            private set;
        }

        public bool CanLoadMoreItems
        {
            get;
            private set;
        }

        public bool IsBusy
        {
            get;
            set;
        }

        public int CurrentPageValue
        {
            get;
            set;
        }

        public FavoriteLoader(User u)
        {
            _user = u;
            CurrentPageValue = -1;
            CanLoadMoreItems = true;
            ItemCards = new List<object>();
        }

        public async Task LoadMoreItems(int itemsPerPage)
        {
			try
			{
				_url = "user/" + _user.Id.ToString() + "/favorites" + "?limit=" + itemsPerPage.ToString() +
			"&page=" + ++CurrentPageValue;
				IsBusy = true;
				// A null download makes Parse throw; the catch then frees the loader and steps back
				// to the failed page, so the next load asks for it again.
				JObject holder = JObject.Parse(await Util.DownloadItems(_url));
				IList<JToken> results = holder["favorites_objects"].Children().ToList();
				foreach (JToken item in results)
				{
					// An entry without an "asin" key is read as an Outfit and any other as a
					// ProductItem; ItemCards mixes both, so readers must test each item's type.
					if (item["asin"] == null)
					{
						ItemCards.Add(JsonConvert.DeserializeObject<Outfit>(item.ToString()));
					}
					else
					{
						ItemCards.Add(JsonConvert.DeserializeObject<ProductItem>(item.ToString()));
					}
				}
				// A short page is the last one.
				CanLoadMoreItems = results.Count == itemsPerPage;
				IsBusy = false;
			}catch(Exception ex)
			{
				CurrentPageValue--;
				IsBusy = false;
			}
        }
    }
}
