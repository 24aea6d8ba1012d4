/*
 * Holds the app's shared settings and the clothing category tables. The server address, app ids
 * and client credentials are properties that pick between two sets by InProd each time they are
 * read, so changing InProd or Gender at runtime changes every later read. The categories are kept
 * three ways. CategoriesJson is parsed into JObjCategories, which the section lookups index by
 * Gender and then by section name. CategoriesDictionary maps the female ids to names, and
 * WomenSections and MenSections are typed lists. OsApi is the single Api instance that the helpers
 * in Util use for the token and the profile.
 */
using BribeVia.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using PCLStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BribeVia.Repository;

namespace BribeVia
{
    public static class Constants
    {
        /// <summary>
        /// Public and mutable; BaseUrl, FacebookId, ClientId and ClientSecret test it on every
        /// read, so no value is cached.
        /// </summary>
        public static bool InProd = true;
        /// <summary>
        /// Read anew on each access; the environment variable takes precedence over InProd, and an
        /// empty value counts as unset.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                // BRIBEVIA_BASE_URL, when set, points the app at another server (e.g. one on this machine).
                var baseUrl = Environment.GetEnvironmentVariable("BRIBEVIA_BASE_URL");
                if (!string.IsNullOrEmpty(baseUrl))
                    return baseUrl;
                if (InProd == false)
                    return "https://dev.closetapp.example/";
                else
                    return "https://closetapp.example/";
            }
        }
        /// <summary>
        /// Like ClientId and ClientSecret below, this is chosen by InProd alone; the environment
        /// override applies only to BaseUrl.
        /// </summary>
        public static string FacebookId
        {
            get
            {
                if (InProd == false)
					return "YOUR_DEV_FACEBOOK_APP_ID";
                else
					return "YOUR_FACEBOOK_APP_ID";
            }
        }
        public static string ClientId
        {
            get
            {
                if (InProd == false)
                    return "YOUR_DEV_CLIENT_ID";
                 else
                    return "YOUR_CLIENT_ID";
            }
        }
        public static string ClientSecret
        {
            get
            {
                if (InProd == false)
                    return "YOUR_DEV_CLIENT_SECRET";
                else
                    return "YOUR_CLIENT_SECRET";
            }
        }
		/// <summary>
		/// One shared Api object; Util reads its UserToken and Profile and calls RefreshAuthToken
		/// on it, so all requests share one login state.
		/// </summary>
		public static Api OsApi = new Api();
		/// <summary>
		/// Selects the top-level key of JObjCategories used by GetCategoriesBySection and
		/// GetCategorySection; any value other than those two keys makes both lookups throw.
		/// </summary>
		public static string Gender = "female"; //male or female

		/// <summary>
		/// Joined into one comma list by GetCategoriesAsString; all five ids come from the female
		/// tops section.
		/// </summary>
		public static string[] ProductsDefaultCategories = new[] {"30", "31", "32", "42", "187"};
		/// <summary>
		/// Fixes the order in which GetCategorySection searches; each name must be a key under both
		/// genders in CategoriesJson, or the lookup throws.
		/// </summary>
		public static string[] Sections = new[] {"tops", "bottoms", "headwears", "accessories", "shoes"};


		/// <summary>
		/// Newtonsoft's parser accepts the single quotes, and it reads the backslash before the
		/// apostrophe in Women's Jewelry as an escape. Data is keyed by gender and then by section
		/// name, and each section is an array of id and name pairs with the ids as strings.
		/// </summary>
		public static string CategoriesJson = @"{
'female': {

    'tops': [
	  {'id': '30', 'name': 'Tops & Tees'},
	  {'id': '31', 'name': 'Sweaters'},
	  {'id': '32', 'name': 'Hoodies & Sweatshirts'},
	  {'id': '42', 'name': 'Coats & Jackets'},
	  {'id': '187', 'name': 'Blazers'},
	  {'id': '271', 'name': 'Bustiers & Corsets'}
	],
	
	'bottoms': [
	  {'id': '33', 'name': 'Jeans'},
	  {'id': '34', 'name': 'Pants'},
	  {'id': '35', 'name': 'Skirts'},
	  {'id': '36', 'name': 'Shorts'},
	  {'id': '37', 'name': 'Leggings'}
	],

	'headwears': [
	  {'id': '65', 'name': 'Hats & Caps'},
	  {'id': '243', 'name': 'Sunglasses'},
	  {'id': '376', 'name': 'Earrings'}
	],

	'accessories': [
	  {'id': '57', 'name': 'Women\'s Jewelry'},
	  {'id': '58', 'name': 'Watches'},
	  {'id': '59', 'name': 'Handbags & Wallets'},
	  {'id': '60', 'name': 'Accessories'},
	  {'id': '64', 'name': 'Gloves'},
	  {'id': '374', 'name': 'Bracelets'},
	  {'id': '375', 'name': 'Necklaces'},
	  {'id': '377', 'name': 'Rings'},
	  {'id': '378', 'name': 'Brooches & Pins'}
	],

	'shoes': [
	  {'id': '45', 'name': 'Athletic'},
	  {'id': '46', 'name': 'Boots'},
	  {'id': '47', 'name': 'Sneakers'},
	  {'id': '48', 'name': 'Flats'},
	  {'id': '49', 'name': 'Loafers & Slipons'},
	  {'id': '50', 'name': 'Mules & Clogs'},
	  {'id': '51', 'name': 'Outdoor'},
	  {'id': '52', 'name': 'Oxfords'},
	  {'id': '53', 'name': 'Pumps'},
	  {'id': '54', 'name': 'Sandals'},
	  {'id': '55', 'name': 'Slippers'},
	  {'id': '56', 'name': 'Work & Safety'}
	]

},

'male': {

	'tops': [
	  {'id': '2', 'name': 'Clothing'},
	  {'id': '4', 'name': 'Shirts'},
	  {'id': '6', 'name': 'Sweaters'},
	  {'id': '7', 'name': 'Jackets & Coats'},
	  {'id': '12', 'name': 'Suits & Sport Coats'}
	],

	'bottoms': [
	  {'id': '8', 'name': 'Jeans'},
	  {'id': '9', 'name': 'Pants'},
	  {'id': '10', 'name': 'Shorts'}
	],

	'headwears': [
	  {'id': '62', 'name': 'Sunglasses'}
	],

	'accessories': [
	  {'id': '23', 'name': 'Jewelry'},
	  {'id': '24', 'name': 'Watches'},
	  {'id': '25', 'name': 'Accessories'}
	],

	'shoes': [
	  {'id': '13', 'name': 'Athletic'},
	  {'id': '14', 'name': 'Boots'},
	  {'id': '15', 'name': 'Fashion Sneakers'},
	  {'id': '16', 'name': 'Loafers'},
	  {'id': '17', 'name': 'Mules & Clogs'},
	  {'id': '18', 'name': 'Outdoor'},
	  {'id': '19', 'name': 'Oxfords'},
	  {'id': '20', 'name': 'Sandals'},
	  {'id': '21', 'name': 'Slippers'},
	  {'id': '22', 'name': 'Work & Safety'}
	]
}
}";

		/// <summary>
		/// For the defaults above this gives "30,31,32,42,187", with no spaces and no encoding.
		/// </summary>
		public static string GetCategoriesAsString ()
		{
			return String.Join (",", ProductsDefaultCategories);
		}

			
		/// <summary>
		/// Headwears comes first here, unlike Sections and MenSections; the lookup methods read
		/// CategoriesJson and CategoriesDictionary, not these lists, so an edit here does not reach
		/// them.
		/// </summary>
		public static List<Section> WomenSections = new List<Section>()
		{
			new Section(){ Name = "headwears", Categories = new List<Category>(){ 
					new Category(){ Id = "65", Name = "Hats & Caps" },
					new Category(){ Id = "243", Name = "Sunglasses" },
					new Category(){ Id = "376", Name = "Earrings" } }},
			new Section(){Name = "tops", Categories = new List<Category>(){ 
					new Category() { Id = "30", Name = "Tops & Tees" },
					new Category() { Id = "31", Name = "Sweaters" },
					new Category() { Id = "32", Name = "Hoodies & Sweatshirts" },
					new Category() { Id = "42", Name = "Coats & Jackets" },
					new Category() { Id = "187", Name = "Blazers" },
					new Category() { Id = "271", Name = "Bustiers & Corsets"}}},
			new Section(){ Name = "bottoms", Categories = new List<Category>(){ 
					new Category() { Id = "33", Name = "Jeans" },
					new Category() { Id = "34", Name = "Pants" },
					new Category() { Id = "35", Name = "Skirts" },
					new Category() { Id = "36", Name = "Shorts" },
					new Category() { Id = "37", Name = "Leggings" } }},
			new Section(){ Name = "shoes", Categories = new List<Category>(){ 
					new Category() { Id = "45", Name = "Athletic" },
					new Category() { Id = "46", Name = "Boots" },
					new Category() { Id = "47", Name = "Sneakers" },
					new Category() { Id = "48", Name = "Flats" },
					new Category() { Id = "49", Name = "Loafers & Slipons" },
					new Category() { Id = "50", Name = "Mules & Clogs" },
					new Category() { Id = "51", Name = "Outdoor" },
					new Category() { Id = "52", Name = "Oxfords" },
					new Category() { Id = "53", Name = "Pumps" },
					new Category() { Id = "54", Name = "Sandals" },
					new Category() { Id = "55", Name = "Slippers" },
					new Category() { Id = "56", Name = "Work & Safety" }}},
			new Section(){ Name = "accessories", Categories = new List<Category>(){
					new Category() { Id = "57", Name = "Women's Jewelry" },
					new Category() { Id = "58", Name = "Watches" },
					new Category() { Id = "59", Name = "Handbags & Wallets" },
					new Category() { Id = "60", Name = "Accessories" },
					new Category() { Id = "64", Name = "Gloves" },
					new Category() { Id = "374", Name = "Bracelets" },
					new Category() { Id = "375", Name = "Necklaces" },
					new Category() { Id = "377", Name = "Rings" },
					new Category() { Id = "378", Name = "Brooches & Pins" } }}};

		public static List<Section> MenSections = new List<Section>()
		{
			new Section(){ Name = "tops", Categories = new List<Category>(){
					new Category() { Id = "2", Name = "Clothing" },
					new Category() {  Id = "4", Name = "Shirts" },
					new Category() {  Id = "6", Name = "Sweaters" },
					new Category() {  Id = "7", Name = "Jackets & Coats" },
					new Category() {  Id = "12", Name = "Suits & Sport Coats" } }},
			new Section(){ Name = "bottoms", Categories = new List<Category>() {
					new Category() { Id = "8", Name = "Jeans" },
					new Category() {  Id = "9", Name = "Pants" },
					new Category() {  Id = "10", Name = "Shorts" } } },
			new Section(){ Name = "headwears", Categories = new List<Category>() {
					new Category() {  Id = "62", Name = "Sunglasses" } } },
			new Section(){ Name = "accessories", Categories = new List<Category>() {
					new Category() {Id = "23", Name = "Jewelry" },
					new Category() {  Id = "24", Name = "Watches" },
					new Category() {  Id = "25", Name = "Accessories" } } },
			new Section(){ Name = "shoes", Categories = new List<Category>() {
					new Category() {  Id = "13", Name = "Athletic" },
					new Category() {  Id = "14", Name = "Boots" },
					new Category() {  Id = "15", Name = "Fashion Sneakers" },
					new Category() {  Id = "16", Name = "Loafers" },
					new Category() {  Id = "17", Name = "Mules & Clogs" },
					new Category() {  Id = "18", Name = "Outdoor" },
					new Category() {  Id = "19", Name = "Oxfords" },
					new Category() {  Id = "20", Name = "Sandals" },
					new Category() {  Id = "21", Name = "Slippers" },
					new Category() {  Id = "22", Name = "Work & Safety" } } }
		};

		/// <summary>
		/// Holds only the female ids, with int keys unlike the string ids elsewhere; GetCategoryId
		/// searches it by name.
		/// </summary>
		public static Dictionary<int, string> CategoriesDictionary = new Dictionary<int, string>()
		{
		  {30, "Tops & Tees"},
		  {31, "Sweaters"},
		  {32, "Hoodies & Sweatshirts"},
		  {42, "Coats & Jackets"},
		  {187, "Blazers"},
		  {271, "Bustiers & Corsets"},
		  {33, "Jeans"},
		  {34, "Pants"},
		  {35, "Skirts"},
		  {36, "Shorts"},
		  {37, "Leggings"},
		  {65, "Hats & Caps"},
		  {243, "Sunglasses"},
		  {376, "Earrings"},
		  {57, "Women's Jewelry"},
		  {58, "Watches"},
		  {59, "Handbags & Wallets"},
		  {60, "Accessories"},
		  {64, "Gloves"},
		  {374, "Bracelets"},
		  {375, "Necklaces"},
		  {377, "Rings"},
		  {378, "Brooches & Pins"},
		  {45, "Athletic" },
		  {46, "Boots" },
		  {47, "Sneakers" },
		  {48, "Flats" },
		  {49, "Loafers & Slipons" },
		  {50, "Mules & Clogs" },
		  {51, "Outdoor" },
		  {52, "Oxfords" },
		  {53, "Pumps" },
		  {54, "Sandals" },
		  {55, "Slippers" },
		  {56, "Work & Safety" }
		};

		/// <summary>
		/// Walks the array under Gender and then section, taking each name in order; with Gender
		/// "male" and "headwears" it returns ["Sunglasses"]. An unknown section yields a null token
		/// and the call throws.
		/// </summary>
		public static IList<string> GetCategoriesBySection(string section)
		{
			return JObjCategories[Gender][section].Select(t => (string)t.SelectToken("name")).ToList();
		}

		/// <summary>
		/// Scans the values in order and returns the key of the first match; "Blazers" returns 187.
		/// FirstOrDefault gives a default pair when nothing matches, so an unknown name such as
		/// "Shirts" returns 0.
		/// </summary>
		public static int GetCategoryId(string category)
		{
			return CategoriesDictionary.FirstOrDefault(x => x.Value == category).Key;
		}

		/// <summary>
		/// Compares ids as strings across Sections in order under the current Gender and returns
		/// the first section that holds the id; 243 gives "headwears" when Gender is female and
		/// null when it is male.
		/// </summary>
		public static string GetCategorySection(int categoryId)
		{
			foreach (string section in Sections)
			{
				var children = Constants.JObjCategories[Constants.Gender][section].Children();
				foreach (var category in children)
				{
					if (category["id"].ToString() == categoryId.ToString())
						return section;
				}
			}
			return null;
		}

		/// <summary>
		/// Must stay below CategoriesJson. Static field initializers run in textual order, so above
		/// it the string would still be null when parsed and the type's initialization would fail.
		/// </summary>
		public static JObject JObjCategories = JObject.Parse(CategoriesJson);
		/// <summary>
		/// Returns a path with no leading slash; a user whose Id is 7 gives "user/7/outfits".
		/// </summary>
		public static string GetUserOutfitsBaseUrl(User user)
		{
			return "user/" + user.Id.ToString() + "/outfits";
		}
    }
}
