/*
 * Mirrors page changes onto the bottom bar: only OnPageSelected acts, selecting the tab at the
 * page's index, so pages and tabs must share one order.
 */
using Android.Support.V4.View;
using BottomNavigationBar;

namespace BribeVia.Droid
{
    // Keeps the bottom bar on the tab of the pager's page.
    public class ViewPageListenerForActionBar : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        readonly BottomBar _bottomBar;

        public ViewPageListenerForActionBar(BottomBar bottomBar)
        {
            _bottomBar = bottomBar;
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            _bottomBar.SelectTabAtPosition(position, true);
        }
    }
}
