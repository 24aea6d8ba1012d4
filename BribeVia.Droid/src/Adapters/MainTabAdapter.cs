using System.Collections.Generic;
using Android.Support.V4.App;

namespace BribeVia.Droid.Adapters
{
    // The pages of the main screen's tabs (and of their drawers), added in tab order.
    public class MainTabAdapter : FragmentPagerAdapter
    {
        readonly List<Fragment> _fragments = new List<Fragment>();

        public MainTabAdapter(FragmentManager fm) : base(fm)
        {
        }

        // No tab strip shows these pagers, so the titles are not kept.
        public void AddFragment(Fragment fragment, string title)
        {
            _fragments.Add(fragment);
        }

        public override int Count => _fragments.Count;

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }
    }
}
