/*
 * Shows a login prompt whose button opens LoginActivity.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace BribeVia.Droid.Fragments
{
    public class LoginFragment : Android.Support.V4.App.Fragment
    {
        public LoginFragment() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_login, container, false);

            Button loginBtn = view.FindViewById<Button>(Resource.Id.loginButton);
            // Starts LoginActivity with no extras and no result request, so this fragment is not
            // told how the login ends.
            loginBtn.Click += (o, e) =>
            {
                Intent intent = new Intent(Activity, typeof(LoginActivity));
                StartActivity(intent);
            };

            return view;
        }
    }
}
