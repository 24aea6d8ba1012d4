using Android.Support.V4.App;
using Java.Lang;

namespace BribeVia.Droid.Adapters
{
    // Tabs of a profile: one fragment and one title per page.
    public class TabsFragmentPagerAdapter : FragmentPagerAdapter
    {
        readonly Fragment[] _fragments;
        readonly ICharSequence[] _titles;

        public TabsFragmentPagerAdapter(FragmentManager fm, Fragment[] fragments, ICharSequence[] titles) : base(fm)
        {
            _fragments = fragments;
            _titles = titles;
        }

        public override int Count => _fragments.Length;

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return _titles[position];
        }
    }
}
