/*
 * Fills five product lists, one per outfit slot, from a JSON catalogue. The catalogue comes from a
 * locally cached file, or from a default embedded in the assembly when that file is absent or
 * cannot be read. DownloadNewItems replaces the cached file with downloaded data, so only a later
 * LoadItems call picks it up. Both methods share the cache file name and the products URL field,
 * which LoadItems sets before DownloadNewItems reads it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BribeVia.Repository;
using System.Threading.Tasks;
using Plugin.Connectivity;

using PCLStorage;

namespace BribeVia.Service
{
    public class CreateLoader
    {
        /// <summary>
        /// These lists are only appended to, never cleared, so each LoadItems call adds the whole
        /// catalogue again after what is already there.
        /// </summary>
        public List<ProductItem> HeadwearProductItems = new List<ProductItem>();
        public List<ProductItem> TopProductItems = new List<ProductItem>();
        public List<ProductItem> BottomProductItems = new List<ProductItem>();
        public List<ProductItem> ShoeProductItems = new List<ProductItem>();
        public List<ProductItem> AccessoryProductItems = new List<ProductItem>();

        private string _productsUrl;

        public bool IsBusy { get; set; }
        public int CurrentPageValue { get; set; }


        private IFileSystem _fileSystem = FileSystem.Current;
        private IFolder _rootFolder = FileSystem.Current.LocalStorage;
        private string _fileName = "new_create.json";

        public async Task LoadItems()
        {
            // The counter is only incremented here; nothing in this class reads it.
            ++CurrentPageValue;

            _productsUrl = "";
            
            JObject obj = new JObject();
            // Any failure while checking, opening or parsing the cached file, such as malformed
            // JSON, falls back to the embedded default.
            try
            {
                if(await _rootFolder.CheckExistsAsync(_fileName) == ExistenceCheckResult.FileExists)
                {
                    obj = JObject.Parse(await (await _rootFolder.GetFileAsync(_fileName)).ReadAllTextAsync());
                }
                else
                {
                    obj = GetDefaultJson();
                }
            }
            catch (Exception)
            {
                obj = GetDefaultJson();
            }

            IsBusy = true;

            // Each of the five keys must exist under items with an array value; a missing key
            // yields null and the Children call throws, leaving IsBusy true because no catch
            // surrounds this part.
            JToken itemsTopLevel = obj["items"];
            
            JToken headwear = itemsTopLevel["headwear"];
            
            foreach (JToken item in headwear.Children().ToList()) 
            {
                ProductItem newProductItem = JsonConvert.DeserializeObject<ProductItem>(item.ToString());
                HeadwearProductItems.Add(newProductItem);
            }
            JToken topwear = itemsTopLevel["top"];
            foreach (JToken item in topwear.Children().ToList()) 
            {
                ProductItem newProductItem = JsonConvert.DeserializeObject<ProductItem>(item.ToString());
                TopProductItems.Add(newProductItem);
            }
            JToken bottom = itemsTopLevel["bottom"];
            foreach (JToken item in bottom.Children().ToList()) 
            {
                ProductItem newProductItem = JsonConvert.DeserializeObject<ProductItem>(item.ToString());
                BottomProductItems.Add(newProductItem);
            }
            JToken shoe = itemsTopLevel["shoe"];
            foreach (JToken item in shoe.Children().ToList()) 
            {
                ProductItem newProductItem = JsonConvert.DeserializeObject<ProductItem>(item.ToString());
                ShoeProductItems.Add(newProductItem);
            }
            JToken accessory = itemsTopLevel["accessory"];
            foreach (JToken item in accessory.Children().ToList()) 
            {
                ProductItem newProductItem = JsonConvert.DeserializeObject<ProductItem>(item.ToString());
                AccessoryProductItems.Add(newProductItem);
            }

            IsBusy = false;
        }

        public static JObject GetDefaultJson()
        {
            // The resource is looked up in the assembly that defines Outfit; if it is absent the
            // stream is null and the StreamReader constructor throws ArgumentNullException.
            using (var reader = new StreamReader(typeof(Outfit).GetTypeInfo().Assembly.GetManifestResourceStream("BribeVia.create.json")))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        public async Task DownloadNewItems()
        {
		    try
		    {	    
			    // Uses whatever LoadItems last stored in the URL field, which is null if LoadItems
			    // has not run yet.
			    string newData = await Util.DownloadItems(_productsUrl);

                // The download finishes before the file is created, so a failed download leaves
                // the old cache untouched and the error is swallowed below.
                IFile file = await _rootFolder.CreateFileAsync(_fileName, CreationCollisionOption.ReplaceExisting);
                await file.WriteAllTextAsync(newData.ToString());
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }    
}
