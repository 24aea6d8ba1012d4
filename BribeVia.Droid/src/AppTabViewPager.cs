using Android.Content;
using Android.Support.V4.View;
using Android.Util;

namespace BribeVia.Droid
{
    // The main screen's pager, whose pages are the tabs.
    public class AppTabViewPager : ViewPager
    {
        public AppTabViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetCurrentItem(TabsEnum tab, bool smoothScroll)
        {
            SetCurrentItem((int)tab, smoothScroll);
        }
    }
}
