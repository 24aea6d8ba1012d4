/*
 * Displays one outfit passed as a JSON "Outfit" extra: its title in the toolbar, its image and
 * author, and a card for each piece it has. The improve menu item hands the same outfit,
 * serialized again, to MainActivity, and the page view is reported to analytics with the outfit's
 * id.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using Newtonsoft.Json;
using BribeVia.Droid.Services;
using BribeVia.Repository;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace BribeVia.Droid
{
    // One outfit: its title, image, author and pieces; "improve" opens it in the builder.
    [Activity(Label = "Outfit", Theme = "@style/Base.Theme.BribeVia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OutfitActivity : AppActivity
    {
        private Outfit _outfit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.outfit_activity);

            // The "Outfit" extra must be present and valid JSON, or the screen cannot be built.
            _outfit = JsonConvert.DeserializeObject<Outfit>(Intent.GetStringExtra("Outfit"));
            // Set when a reminder opened this screen.
            var isNotification = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("isNotification") ?? "false");

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = _outfit.Title;
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            ImageService.Instance.LoadUrl(_outfit.ImageUrl()).Into(FindViewById<ImageViewAsync>(Resource.Id.outfitImage));
            FindViewById<TextView>(Resource.Id.outfitAuthor).Text = _outfit.User?.Username;

            var pieces = FindViewById<LinearLayout>(Resource.Id.outfitPieces);
            // The five slots are shown in this order, and an empty slot is skipped. An outfit with
            // only a top and shoes gets two cards.
            foreach (var piece in new[] { _outfit.Headwear, _outfit.Top, _outfit.Bottom, _outfit.Shoes, _outfit.Accessory })
            {
                if (piece == null)
                    continue;
                var view = LayoutInflater.From(this).Inflate(Resource.Layout.product_card, pieces, false);
                view.FindViewById<TextView>(Resource.Id.productTitle).Text = piece.Title;
                // The product card is reused here without its heart.
                view.FindViewById<ImageButton>(Resource.Id.favoriteButton).Visibility = ViewStates.Gone;
                ImageService.Instance.LoadUrl(AndroidUtils.ImageOf(piece)).Into(view.FindViewById<ImageViewAsync>(Resource.Id.productImage));
                pieces.AddView(view);
            }

            // For example, outfit id 42 opened from a reminder is tracked as
            // "notification~outfit~42", and otherwise as "outfit~42".
            GaService.GetGaInstance().TrackAppPage((isNotification ? "notification~" : "") + "outfit~" + _outfit.Id);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.outfit_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // The toolbar's up arrow behaves like the back key.
                    OnBackPressed();
                    return true;
                case Resource.Id.improve:
                    // MainActivity loads the "Outfit" extra into the builder.
                    var intent = new Intent(this, typeof(MainActivity));
                    // Sends the outfit deserialized in OnCreate, as shown on this screen.
                    intent.PutExtra("Outfit", JsonConvert.SerializeObject(_outfit));
                    StartActivity(intent);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
