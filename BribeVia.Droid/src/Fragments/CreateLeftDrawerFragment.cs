/*
 * Shows the Create screen's left-drawer menu as an expandable list of groups and their categories.
 * Choosing a category makes it the only category of CreateFragment's static ProductItemLoader,
 * reloads that section through CreateFragment.RefreshData and closes the drawer. Only one group
 * stays expanded at a time.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using BribeVia.Droid.Adapters;
using BribeVia.Repository;

namespace BribeVia.Droid.Fragments
{
    public class CreateLeftDrawerFragment : Android.Support.V4.App.Fragment
    {
        private DrawerLayout _drawerLayout;
        private ExpandableListAdapter _menuAdapter;
        private List<ExpandableMenuHeader> _listDataHeader;
        private Dictionary<ExpandableMenuHeader, List<ExpandableMenuItem>> _listDataChild;

        /// <summary>
        /// Position of the group now expanded, or -1 before any group has been expanded.
        /// </summary>
        int _lastExpandedPosition = -1;

        public CreateLeftDrawerFragment()
        {
        }

        /// <summary>
        /// Keeps the drawer passed in, so a child click closes that drawer.
        /// </summary>
        public CreateLeftDrawerFragment(DrawerLayout drawerLayout)
        {
            _drawerLayout = drawerLayout;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.left_drawer_create, container, false);

            ExpandableListView expListView =
                view.FindViewById<ExpandableListView>(Resource.Id.lvExp);

            // Fills the header list and the header-to-items map, both passed by reference; the
            // adapter is built from them next.
            AndroidUtils.PrepareListData(ref _listDataHeader, ref _listDataChild);

            _menuAdapter = new ExpandableListAdapter(Activity, _listDataHeader, _listDataChild, expListView);

            // setting list adapter
            expListView.SetAdapter(_menuAdapter);

            expListView.ChildClick += (sender, e) =>
            {
                // The clicked group and child positions are used directly as indexes into
                // Constants.WomenSections and its Categories, so a position outside them throws.
                // The chosen Id replaces any earlier categories before the refresh.
                CreateFragment.ProductItemLoader.Categories = new string[] { Constants.WomenSections[e.GroupPosition].Categories[e.ChildPosition].Id };
                CreateFragment.RefreshData();
                // A fragment that Android made again has no drawer of its own: use the activity's.
                (_drawerLayout ?? MainActivity.DrawerLayout).CloseDrawers();
            };
            // ListView Group expanded listener

            expListView.GroupExpand += (sender, e) =>
            {
                // Expanding a different group collapses the one open before, while expanding the
                // same group again collapses nothing. Example: with group 2 open, expanding group
                // 4 collapses 2 and stores 4.
                if (_lastExpandedPosition != -1 && e.GroupPosition != _lastExpandedPosition){
                    expListView.CollapseGroup(_lastExpandedPosition);
                }
                _lastExpandedPosition = e.GroupPosition;
            };
            return view;
        }
    }
}
