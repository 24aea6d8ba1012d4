/*
 * Builds the category menu in the Products drawer, narrows the product list to one tapped
 * category, and keeps at most one section expanded. A child tap maps its group and child positions
 * back into Constants.WomenSections, which matches the menu because the menu is built from it in
 * the same order.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using BribeVia.Droid.Adapters;
using BribeVia.Repository;

namespace BribeVia.Droid.Fragments
{
    // The Products tab's drawer: a category reloads the products with that category only.
    public class ProductsLeftDrawerFragment : Android.Support.V4.App.Fragment
    {
        private DrawerLayout _drawerLayout;
        private List<ExpandableMenuHeader> _listDataHeader;
        private Dictionary<ExpandableMenuHeader, List<ExpandableMenuItem>> _listDataChild;
        int _lastExpandedPosition = -1;

        /// <summary>
        /// Used when Android recreates the fragment; the click handler then falls back to
        /// MainActivity's drawer.
        /// </summary>
        public ProductsLeftDrawerFragment()
        {
        }

        public ProductsLeftDrawerFragment(DrawerLayout drawerLayout)
        {
            _drawerLayout = drawerLayout;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.left_drawer_create, container, false);
            var navigationMenu = view.FindViewById<ExpandableListView>(Resource.Id.lvExp);

            AndroidUtils.PrepareListData(ref _listDataHeader, ref _listDataChild);
            navigationMenu.SetAdapter(new ExpandableListAdapter(Activity, _listDataHeader, _listDataChild, navigationMenu));

            navigationMenu.ChildClick += (sender, e) =>
            {
                // Sets the loader's categories to the single tapped one before the refresh.
                ProductsFragment.ProductItemLoader.Categories = new string[] { Constants.WomenSections[e.GroupPosition].Categories[e.ChildPosition].Id };
                ProductsFragment.RefreshData();
                (_drawerLayout ?? MainActivity.DrawerLayout).CloseDrawers();
            };
            navigationMenu.GroupExpand += (sender, e) =>
            {
                // -1 means no group has been expanded yet; otherwise the previously expanded group
                // is collapsed.
                if (_lastExpandedPosition != -1 && e.GroupPosition != _lastExpandedPosition)
                    navigationMenu.CollapseGroup(_lastExpandedPosition);
                _lastExpandedPosition = e.GroupPosition;
            };
            return view;
        }
    }
}
