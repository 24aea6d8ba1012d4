using Android.Support.V4.App;
using Java.Lang;

namespace BribeVia.Droid.Adapters
{
    // Tabs of a profile: one fragment and one title per page.
    public class TabsFragmentPagerAdapter : FragmentPagerAdapter
    {
        readonly Fragment[] _fragments;
        readonly ICharSequence[] _titles;
        // Item ids of their own per adapter, so that a new set of fragments is not taken for
        // the fragments of an earlier adapter on the same pager.
        static long _nextId;
        readonly long _firstId;

        public TabsFragmentPagerAdapter(FragmentManager fm, Fragment[] fragments, ICharSequence[] titles) : base(fm)
        {
            _fragments = fragments;
            _titles = titles;
            _firstId = _nextId;
            _nextId += fragments.Length;
        }

        public override int Count => _fragments.Length;

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }

        public override long GetItemId(int position)
        {
            return _firstId + position;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return _titles[position];
        }
    }
}
