/*
 * Checks launch and tab navigation by running a device command script and matching its text dumps:
 * the splash then the main activity, a logged splash page view, the Create tab with its headwear
 * pager at page 20, the Products tab with its sort menu, and a drawer that the home menu opens on
 * page 3 of 5 and back closes.
 */
using System.Threading.Tasks;
using Xunit;

namespace BribeVia.Tests
{
    public class AppStartTests : DeviceTest
    {
        [Fact]
        public async Task StartsOnTheCreateTabAndTabsMoveThePager()
        {
            await Start();
            var output = await Run("screen", "tap Products", "screen", "menu home", "screen", "back", "screen");
            Assert.StartsWith("start: SplashActivity\nstart: MainActivity\n", output);
            Assert.Contains("Page view: splashscreen", System.IO.File.ReadAllText(Local("files/logs/bribevia.log")));
            var main = After(output, "screen");
            Assert.Contains("Toolbar #toolbar \"Create\" home menu: miOutfitsSave", main);
            Assert.Contains("BottomBar Profile | Discover | [Create] | Products | Outfits", main);
            Assert.Contains("ViewPager #headwearViewPager page 20/", main);
            var products = After(output, "screen", 2);
            Assert.Contains("Toolbar #toolbar \"Products\" home menu: miOutfitsSort\n", products);
            Assert.Contains("[Products]", products);
            Assert.Contains("drawer:\n  NonSwipeableViewPager #left_drawer page 3/5", After(output, "screen", 3));
            Assert.DoesNotContain("drawer:", After(output, "screen", 4));
        }
    }
}
