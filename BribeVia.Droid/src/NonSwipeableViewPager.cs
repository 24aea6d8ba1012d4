using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace BribeVia.Droid
{
    // A pager that changes page only from code, never by a swipe.
    public class NonSwipeableViewPager : ViewPager
    {
        public NonSwipeableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }
    }
}
