/*
 * Lets the user name the outfit built in CreateFragment's sections and save it. Save reads the
 * piece each section currently shows and sends the title, the five ids and the five image URLs to
 * the profile API. It then parses the returned outfit, refreshes the outfit list and opens
 * sharing.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using BribeVia.Droid.Fragments;
using BribeVia.Droid.Services;
using BribeVia.Repository;

namespace BribeVia.Droid
{
    // Saves the builder's outfit under a title, then shares it.
    [Activity(Label = "Save outfit", Theme = "@style/Base.Theme.BribeVia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ShareActivity : AppActivity
    {
        // CreateOutfit's order of the pieces.
        static readonly string[] SectionKeys = { "headwear", "top", "bottom", "shoe", "accessory" };

        private EditText _title;
        private Button _saveButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.share_activity);

            _title = FindViewById<EditText>(Resource.Id.outfitTitleInput);
            _saveButton = FindViewById<Button>(Resource.Id.saveButton);
            _saveButton.Click += (sender, e) => Save();

            GaService.GetGaInstance().TrackAppPage("share");
        }

        async void Save()
        {
            // The piece each builder section shows now.
            var items = SectionKeys.Select(key => CreateFragment.Adapters[key].GetItem(CreateFragment.Sections[key].CurrentItem)).ToArray();
            // A null item gives a null id rather than throwing here.
            var ids = items.Select(item => item?.Id).ToArray();
            var images = items.Select(item => Util.EncodeUrl(AndroidUtils.ImageOf(item))).ToArray();

            // Disabling the button while the request runs keeps repeated taps from saving the same
            // outfit twice. It is enabled again before either outcome is handled.
            _saveButton.Enabled = false;
            var response = await Constants.OsApi.Profile.CreateOutfit(Util.EncodeUrl(_title.Text),
                ids[0], ids[1], ids[2], ids[3], ids[4],
                images[0], images[1], images[2], images[3], images[4]);
            _saveButton.Enabled = true;

            // A null answer is the only failure checked. The user is told, and the button is
            // usable again for another try.
            if (response == null)
            {
                Toast.MakeText(this, "The outfit could not be saved.", ToastLength.Long).Show();
                return;
            }

            var outfit = JsonConvert.DeserializeObject<Outfit>(response);
            Log.Info("Outfit saved: " + outfit.Id);
            MainActivity.RefreshOutfitsData();
            new SharingInitializer().ShareOutfit(this, outfit);
        }
    }
}
