/*
 * Feeds an ExpandableListView from a list of headers and a map from each header to its items,
 * showing only names. Group views and child views both come from the same text-only list_item
 * layout, and ids are plain positions.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BribeVia.Repository;

namespace BribeVia.Droid.Adapters
{
    // The drawers' category menu: sections as groups, their categories as children.
    public class ExpandableListAdapter : BaseExpandableListAdapter
    {
        readonly Activity _context;
        readonly List<ExpandableMenuHeader> _listDataHeader;
        readonly Dictionary<ExpandableMenuHeader, List<ExpandableMenuItem>> _listDataChild;

        public ExpandableListAdapter(Activity context, List<ExpandableMenuHeader> listDataHeader,
            Dictionary<ExpandableMenuHeader, List<ExpandableMenuItem>> listDataChild, ExpandableListView listView)
        {
            _context = context;
            _listDataHeader = listDataHeader;
            _listDataChild = listDataChild;
        }

        /// <summary>
        /// Looks up the header at the group position, then that header's items, then the child; a
        /// header missing from the map makes the dictionary lookup throw.
        /// </summary>
        ExpandableMenuItem Child(int groupPosition, int childPosition) => _listDataChild[_listDataHeader[groupPosition]][childPosition];

        public override int GroupCount => _listDataHeader.Count;

        /// <summary>
        /// Ids are positions, which shift when the lists change, so they are declared unstable.
        /// </summary>
        public override bool HasStableIds => false;

        public override int GetChildrenCount(int groupPosition) => _listDataChild[_listDataHeader[groupPosition]].Count;

        public override Java.Lang.Object GetGroup(int groupPosition) => new Java.Lang.String(_listDataHeader[groupPosition].Name);

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => new Java.Lang.String(Child(groupPosition, childPosition).Name);

        public override long GetGroupId(int groupPosition) => groupPosition;

        /// <summary>
        /// A child id is unique only within its group; the same childPosition repeats in every
        /// group.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            return TextItem(convertView, parent, _listDataHeader[groupPosition].Name);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            return TextItem(convertView, parent, Child(groupPosition, childPosition).Name);
        }

        View TextItem(View convertView, ViewGroup parent, string text)
        {
            // A recycled view is reused as it is, and a new one is inflated without attaching,
            // since the list adds it. The cast requires list_item's root to be a TextView.
            var view = (TextView)(convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.list_item, parent, false));
            view.Text = text;
            return view;
        }
    }
}
