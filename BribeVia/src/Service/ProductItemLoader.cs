/*
 * Pages through products from json/items, filtered by the Categories list and ordered by
 * ProductsSort, and appends each page to ProductItems. It uses the same page counter scheme as the
 * outfit loader: start at -1, advance before each request, step back on any failure, and reset
 * through ClearAllItems.
 */
using System;
using System.Net.Http;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BribeVia.Repository;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace BribeVia.Service
{
    public class ProductItemLoader
    {
        public List<ProductItem> ProductItems { get; private set; }
        public bool CanLoadMoreItems { get; private set; }
        public bool IsBusy { get; set; }
        public int CurrentPageValue { get; set; }

        public string[] Categories = Constants.ProductsDefaultCategories;
        public string ProductsSort = "newest";

        private string _productsUrl;

        public ProductItemLoader()
        {
            CurrentPageValue = -1;
            CanLoadMoreItems = true;
            ProductItems = new List<ProductItem>();
        }
                    
        public async Task LoadMoreItems(int itemsPerPage)
        {
		    try
		    {	    
			    ++CurrentPageValue;
			    
			    // Categories are joined with commas: categories a and b, newest, 20 per page and
			    // page 0 give json/items?cat=a,b&sort=newest&limit=20&page=0.
			    _productsUrl = "json/items?cat="+string.Join(",", Categories)+"&sort="+ProductsSort+"&limit="+itemsPerPage.ToString()+"&page=" + CurrentPageValue;
			    
			    IsBusy = true;

			    string data = await Util.DownloadItems(_productsUrl);

			    JObject obj = JObject.Parse(data);
			    JToken items = obj["items"];

			    foreach (JToken item in items.Children().ToList()) 
			    {
				    ProductItem newProductItem = JsonConvert.DeserializeObject<ProductItem>(item.ToString());
				    // Sections are deserialized again from the raw "sections" token, so this value
				    // replaces whatever the first deserialization put there; an item without them
				    // gets an empty list.
				    newProductItem.Sections = JsonConvert.DeserializeObject<List<Section>>(item["sections"]?.ToString() ?? "[]");
				    ProductItems.Add(newProductItem);
			    }
			    // It is set true on every success and is not set false anywhere in this class.
			    CanLoadMoreItems = true;

			    IsBusy = false;
		    }
		    catch (Exception)
		    {
			    // Items added before the failure stay in the list while the same page is requested
			    // next time.
			    CurrentPageValue--;
			    IsBusy = false;
		    }
		}
		
		public void ClearAllItems()
		{
		    CurrentPageValue = -1;
		    CanLoadMoreItems = true;
		    ProductItems = new List<ProductItem>();
		}
	}    
}
