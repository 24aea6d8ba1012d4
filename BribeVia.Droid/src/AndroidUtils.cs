/*
 * Helpers shared by the screens: the category menu, a product's picture, opening an activity with
 * a JSON extra, and reading or toggling favourites of the signed-in profile. The favourite helpers
 * treat any object that is not an Outfit as a ProductItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BribeVia.Repository;

namespace BribeVia.Droid
{
    public static class AndroidUtils
    {
        // The category menu: one group per section of Constants.WomenSections, in its order.
        public static void PrepareListData(ref List<ExpandableMenuHeader> listDataHeader, ref Dictionary<ExpandableMenuHeader, List<ExpandableMenuItem>> listDataChild)
        {
            // Both ref arguments are replaced with new collections, leaving the caller's old ones
            // untouched. Positions in the result follow Constants.WomenSections, which the
            // products drawer relies on when it maps a tap back to a category.
            listDataHeader = new List<ExpandableMenuHeader>();
            listDataChild = new Dictionary<ExpandableMenuHeader, List<ExpandableMenuItem>>();
            foreach (var section in Constants.WomenSections)
            {
                var header = new ExpandableMenuHeader { Name = section.Name };
                listDataHeader.Add(header);
                listDataChild.Add(header, section.Categories.Select(c => new ExpandableMenuItem { Id = c.Id, Name = c.Name }).ToList());
            }
        }

        public static string ImageOf(ProductItem p)
        {
            // The large picture wins unless it is null or empty. For example, an empty Large_image
            // with Medium_image set gives the medium one, and a null product gives null.
            return string.IsNullOrEmpty(p?.Large_image) ? p?.Medium_image : p.Large_image;
        }

        // Starts an activity with one object as a JSON extra, as the activities read them.
        public static void Open(Context context, Type activity, string extra, object value)
        {
            var intent = new Intent(context, activity);
            intent.PutExtra(extra, JsonConvert.SerializeObject(value));
            context.StartActivity(intent);
        }

        public static bool IsFavorited(object x)
        {
            var profile = Constants.OsApi.Profile;
            if (profile?.Favorites == null)
                return false;
            return x is Outfit o ? profile.Favorited(o) : profile.Favorited((ProductItem)x);
        }

        // The heart of an outfit or product card: toggles the favourite when signed in, else asks to sign in.
        public static async void ToggleFavorite(Context context, object x, View heart)
        {
            if (!Util.IsLogged())
            {
                context.StartActivity(new Intent(context, typeof(LoginActivity)));
                return;
            }
            var profile = Constants.OsApi.Profile;
            // The request asks for the opposite of the current state. The heart is then set from
            // the favourites list the server returns, not from this guess, and a null response
            // leaves everything as it was.
            var action = !IsFavorited(x);
            var response = x is Outfit o ? await profile.AddFavorite(o, action) : await profile.AddFavorite((ProductItem)x, action);
            if (response == null)
                return;
            profile.Favorites = JObject.Parse(response)["favorites"].ToObject<List<Favorite>>();
            var favorited = IsFavorited(x);
            heart.Selected = favorited;
            MainActivity.Profile?.Favorites?.Add(x, favorited);
        }
    }
}
