using System.Collections.Generic;
using Android.Support.V4.App;
using Java.Lang;

namespace BribeVia.Droid.Adapters
{
    // The pages of the main screen's tabs (and of their drawers), added in tab order.
    public class MainTabAdapter : FragmentPagerAdapter
    {
        readonly List<Fragment> _fragments = new List<Fragment>();
        readonly List<string> _titles = new List<string>();

        public MainTabAdapter(FragmentManager fm) : base(fm)
        {
        }

        public void AddFragment(Fragment fragment, string title)
        {
            _fragments.Add(fragment);
            _titles.Add(title);
        }

        public override int Count => _fragments.Count;

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new String(_titles[position]);
        }
    }
}
