/*
 * Pages the discover feed into one growing list. Each LoadMoreItems call requests the next page,
 * appends its cards to ItemCards and sets IsBusy around the request, and ClearAllItems restarts
 * from the first page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BribeVia.Service;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BribeVia.Service
{
	public class DiscoverLoader
	{
		
		string _url = null;

		public List<JToken> ItemCards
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

		public DiscoverLoader()
		{
			CurrentPageValue = -1;
			CanLoadMoreItems = true;
			ItemCards = new List<JToken>();
		}

		public async Task LoadMoreItems(int itemsPerPage)
		{
			try
			{
				// The page number increments before the request; a failed load steps it back, so
				// the next call asks for that page again.
				_url = "json/discover?limit=" + itemsPerPage.ToString() +
				"&page=" + ++CurrentPageValue;
				IsBusy = true;
				// A null download or a missing "cards" key throws here and lands in the catch,
				// which rolls the page back.
				JObject holder = JObject.Parse(await Util.DownloadItems(_url));
				IList<JToken> results = holder["cards"].Children().ToList();
				foreach (JToken item in results)
				{
					ItemCards.Add(item);
				}
				CanLoadMoreItems = true;
				IsBusy = false;
			}catch(Exception ex)
			{
				CurrentPageValue--;
				IsBusy = false;
			}
		}

		public void ClearAllItems()
		{
			CurrentPageValue = -1;
			CanLoadMoreItems = true;
			// Assigns a new list rather than calling Clear, so code still holding the old list
			// keeps its items.
			ItemCards = new List<JToken>();
		}

	}
}
