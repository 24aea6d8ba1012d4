/*
 * Shows the outfits screen's left drawer, whose create button switches the main tab pager to the
 * Create tab with animation and closes the open drawers through MainActivity's static
 * DrawerLayout.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace BribeVia.Droid.Fragments
{
    public class OutfitsLeftDrawerFragment : Android.Support.V4.App.Fragment
    {
        public OutfitsLeftDrawerFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.left_drawer_outfits, container, false);

            var createOutfitButton = view.FindViewById<Button>(Resource.Id.createOutfitButton);
            createOutfitButton.Click += delegate
            {
                MainActivity.TabViewPager.SetCurrentItem(TabsEnum.Create, true);
                MainActivity.DrawerLayout.CloseDrawers();
            };
            return view;
        }
    }
}
