/*
 * Shows in the drawer who is signed in, or a hint to sign in, and redraws that line whenever the
 * profile changes, listening only while its view exists.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace BribeVia.Droid.Fragments
{
    // The drawer of the Profile and Discover tabs: who is signed in, or how to sign in.
    public class ProfileLeftDrawerFragment : Android.Support.V4.App.Fragment
    {
        TextView _userName;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.left_drawer_profile, container, false);
            _userName = view.FindViewById<TextView>(Resource.Id.drawerUserName);
            Constants.OsApi.UserProfileChanged += ProfileChanged;
            ShowUser();
            return view;
        }

        public override void OnDestroyView()
        {
            // Unsubscribing here stops profile changes from writing to a destroyed view's label.
            Constants.OsApi.UserProfileChanged -= ProfileChanged;
            base.OnDestroyView();
        }

        void ProfileChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => ShowUser();

        void ShowUser()
        {
            var profile = Constants.OsApi.Profile;
            // A null profile means no one is signed in.
            _userName.Text = profile != null ? "Signed in as " + profile.Username : "Sign in from the Profile tab to save outfits and favorites.";
        }
    }
}
