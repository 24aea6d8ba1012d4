/*
 * Extends the user model with a list of favorites and sends the user's actions to the server.
 * CreateOutfit, AddFavorite and Follow each build a form dictionary for one api path and return
 * the string that Util.SendAuthenticatedRequest yields. The two Favorited overloads only read
 * Favorites locally and make no request.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace BribeVia.Repository
{
	public class UserProfile : User
	{
        /// <summary>
        /// Both Favorited overloads iterate this list directly, so it must be set before either is
        /// called.
        /// </summary>
        public List<Favorite> Favorites { get; set; }

        /// <summary>
        /// Ids go under the plain piece keys and images under the matching CustomImage keys, e.g.
        /// topId under top and topImage under topCustomImage.
        /// </summary>
        public async Task<string> CreateOutfit(string title, 
            string headwearId, string topId, string bottomId, string shoeId, string accessoryId,
            string headwearImage, string topImage, string bottomImage, string shoeImage, string accessoryImage)
        {
                                    
            string url = "api/create-outfit";
            var formContent = new Dictionary<string, string>
            {
                {"title", title},
                {"headwear", headwearId},
                {"top", topId},
                {"bottom", bottomId},
                {"shoe", shoeId},
                {"accessory", accessoryId},
                {"headwearCustomImage", headwearImage},
                {"topCustomImage", topImage},
                {"bottomCustomImage", bottomImage},
                {"shoeCustomImage", shoeImage},
                {"accessoryCustomImage", accessoryImage},
            };

            return (await Util.SendAuthenticatedRequest(url, formContent));
        }

        /// <summary>
        /// A match needs the id, compared as exact strings, and the entity name stored in Object to
        /// equal the backslash-separated outfit name; the first match returns true.
        /// </summary>
        public bool Favorited(Outfit o)
        {
            foreach (Favorite fav in Favorites)
            {
                if(fav.Object_id == o.Id && fav.Object == "Dis\\MainBundle\\Entity\\Outfit")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as the outfit overload but against the item entity name, so an outfit and an
        /// item sharing an id never match each other.
        /// </summary>
        public bool Favorited(ProductItem p)
        {
            foreach (Favorite fav in Favorites)
            {
                if(fav.Object_id == p.Id && fav.Object == "Dis\\MainBundle\\Entity\\Item")
                {
                    return true;
                }
            }
            return false;
        }

        public async Task<string> AddFavorite(Outfit o, Boolean action)
        {
            string url = "api/add-favorite";
            var formContent = new Dictionary<string, string>
            {
                {"postid", o.Id},
                {"postobject", "outfit"},
                {"action", action.ToString().ToLower()},
            };
            return (await Util.SendAuthenticatedRequest(url, formContent));
        }

        public async Task<string> AddFavorite(ProductItem i, Boolean action)
        {
            string url = "api/add-favorite";
            var formContent = new Dictionary<string, string>
            {
                {"postid", i.Id},
                {"postobject", "item"},
                {"action", action.ToString().ToLower()},
            };
            return (await Util.SendAuthenticatedRequest(url, formContent));
        }

        public async Task<string> Follow(User u, Boolean action)
        {
            string url = "api/follow";
            Dictionary<string, string> formContent = new Dictionary<string, string>
            {
                {"follow_id", u.Id.ToString()},
                {"action", action.ToString().ToLower()}
            };
            return (await Util.SendAuthenticatedRequest(url, formContent));
        }
	}
}
