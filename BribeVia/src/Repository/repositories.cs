/*
 * Defines the plain data shapes that server JSON is deserialized into: categories, menu entries,
 * favorites, outfits, products with their sections, and users. Outfit and ProductItem also build
 * absolute links by prefixing Constants.BaseUrl, and User compares by Id alone.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace BribeVia.Repository
{
	public class Category
	{

        public Category() { }
		public string Id { get; set; }
		public string Name { get; set; }
	}
	
	public class ExpandableMenuItem
	{
        public ExpandableMenuItem() { }
		public string Id { get; set; }
        public string Name { get; set; }
	}

    public class ExpandableMenuHeader
    {
        public ExpandableMenuHeader() { }
        public string Name { get; set; }
        public int Image { get; set; }
    }

    /// <summary>
    /// UserProfile.Favorited matches favorites by Object_id together with the entity name held in
    /// Object.
    /// </summary>
    public class Favorite
    {
        public int Id { get; set; }
        public Boolean Value { get; set; }
        public DateTime Created { get; set; }
        public string Object { get; set; }
        public string Object_id { get; set; }
    }

	public class Outfit
    {
        public Outfit() { }
            public string Id { get; set; }
            public string Title { get; set; }
            public string Image { get; set; }
            public ProductItem Accessory { get; set; }
            public ProductItem Headwear { get; set; }
            public ProductItem Top { get; set; }
            public ProductItem Bottom { get; set; }
            public ProductItem Shoes { get; set; }
            public User User { get; set; }

            

        /// <summary>
        /// The stored Image path is appended with no separator added, so any slash between them
        /// must come from one of the two parts.
        /// </summary>
        public string ImageUrl()
        {
            return Constants.BaseUrl + Image;
        }

        /// <summary>
        /// With Id 7 this gives BaseUrl followed by outfit/7.
        /// </summary>
        public string Url()
        {
            return Constants.BaseUrl + "outfit/" + (this.Id);
        }
	}

	public class ProductItem
    {
        public ProductItem() { }
        public string Id { get; set; }
        public string Asin { get; set; }
        public string Title { get; set; }
        public string Detail_page_u_r_l { get; set; }
        public string Large_image { get; set; }
        public string Medium_image { get; set; }
        public string Small_image { get; set; }
        public int Scale { get; set; }
        public int X { get; set; }
        public int Scale_category { get; set; }
        public int X_category { get; set; }

        public System.Collections.Generic.List<Section> Sections { get; set; }
        /// <summary>
        /// Same scheme as Outfit.Url under item/, e.g. Id 12 gives BaseUrl followed by item/12.
        /// </summary>
        public string Url()
        {
            return Constants.BaseUrl + "item/" + this.Id;
        }

	}
		
	public class Section
	{
        public Section() { }
		public string Name { get; set; }
		public System.Collections.Generic.List<Category> Categories { get; set; }
	}

	/// <summary>
	/// Equality is by Id only, so List&lt;User&gt;.Contains or IndexOf, which use this IEquatable
	/// implementation, treat two users with the same Id and different usernames as the same.
	/// </summary>
	public class User : IEquatable<User>
    {
        public User() { }
            public int Id { get; set; }
            public string Username { get; set; }
            public System.Collections.Generic.List<User> Followers { get; set; }
            public System.Collections.Generic.List<User> Following { get; set; }

            /// <summary>
            /// other is dereferenced, so passing null throws a NullReferenceException.
            /// </summary>
            public bool Equals(User other)
            {
                return (this.Id == other.Id);
            }
	}
}
