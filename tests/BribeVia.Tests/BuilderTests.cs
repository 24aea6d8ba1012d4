/*
 * Checks the outfit builder's five pagers through device runs: swiping around the start page, a
 * later run that shows downloaded items, a category that replaces one section, an outfit loaded
 * for improving, and saving that forces sign-in, saves, shares a rendered image and lists the new
 * outfit first.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SkiaSharp;
using Xunit;

namespace BribeVia.Tests
{
    public class BuilderTests : DeviceTest
    {
        /// <summary>
        /// Reads the five sections in builder order, headwear to accessory, so the result compares
        /// directly with an expected array such as the one below.
        /// </summary>
        static string[] Builder(string screen) =>
            new[] { "headwear", "top", "bottom", "shoe", "accessory" }.Select(s => Shows(screen, s)).ToArray();

        [Fact]
        public async Task SectionsSwipeBothWaysFromPage20AndUseTheDownloadOnTheNextStart()
        {
            await Start();
            var output = await Run("screen", "swipe headwearViewPager left", "screen",
                "swipe headwearViewPager right", "swipe headwearViewPager right", "screen");
            Assert.Equal(new[] { "20 Straw Sun Hat", "20 Striped Linen Tee", "20 High Rise Jeans", "20 White Canvas Sneakers", "20 Leather Tote Bag" },
                Builder(After(output, "screen")));
            // From page 20 one left swipe gives page 21, and two right swipes from there give page
            // 19.
            Assert.Equal("21 Round Sunglasses", Shows(After(output, "screen", 2), "headwear"));
            Assert.Equal("19 Pearl Drop Earrings", Shows(After(output, "screen", 3), "headwear"));
            // The next Run must show the headwear image served by the test server, whose item URLs
            // join its base URL and the product's image path.
            var again = After(await Run("screen"), "screen");
            Assert.Contains("headwearViewPager page 20/1000\n        ImageViewAsync #galleryImage "
                + Environment.GetEnvironmentVariable("BRIBEVIA_BASE_URL") + "images/item-square.png", again);
            Assert.DoesNotContain("closetapp.example", again);
        }

        [Fact]
        public async Task CategoryReplacesItsSection()
        {
            await Start();
            var output = await Run("menu home", "tap tops", "tap Sweaters", "screen", "swipe topViewPager left", "screen");
            var screen = After(output, "screen");
            Assert.DoesNotContain("drawer:", screen);
            Assert.Equal("20 Straw Sun Hat", Shows(screen, "headwear"));
            // Both tops are sweaters, in either order because the comparison sorts them; Split
            // with a limit of 2 drops the leading page number.
            Assert.Equal(new[] { "Cable Knit Sweater", "Ribbed Turtleneck" },
                new[] { screen, After(output, "screen", 2) }.Select(s => Shows(s, "top").Split(' ', 2)[1]).OrderBy(t => t));
        }

        [Fact]
        public async Task ImprovedOutfitShowsItsPiecesInTheBuilder()
        {
            await Start();
            var output = await Run("tap Outfits", "tap outfitCard", "screen", "menu improve", "screen");
            // Each product title on the outfit screen becomes the expected builder entry at page
            // 10, so the titles must appear in builder section order.
            var pieces = Regex.Matches(After(output, "screen"), "#productTitle \"(.*)\"").Select(m => "10 " + m.Groups[1].Value);
            Assert.Equal(pieces, Builder(After(output, "screen", 2)));
        }

        [Fact]
        public async Task SavingSignsInSavesAndSharesTheOutfit()
        {
            await Start();
            var output = await Run("swipe topViewPager left", "menu miOutfitsSave", "screen",
                "type loginUsername alice", "type loginPassword nope", "tap loginSubmit", "screen",
                "type loginPassword alice123", "tap loginSubmit", "type outfitTitleInput Beach day", "tap saveButton", "screen",
                "back", "back", "tap Outfits", "screen", "tap Profile", "screen", "tap Create", "tap shareBtn",
                "back", "tap Outfits", "tap outfitCard", "screen");
            Assert.StartsWith("LoginActivity", After(output, "screen"));
            Assert.Contains("\"Login failed: wrong username or password.\"", After(output, "screen", 2));
            // The submit with the right password must print only the share activity start.
            Assert.Equal("start: ShareActivity", After(output, "tap loginSubmit", 2));
            var chooser = Regex.Match(After(output, "screen", 3),
                "chooser \"Share\": image/\\* text=\"Beach day @bribevia http://\\S+/outfit/\\d+ #bribevia\" stream=content://com.bribevia.fileProvider/(\\S+)");
            Assert.True(chooser.Success);
            var outfits = After(output, "screen", 4);
            Assert.Matches("\\[0\\] LinearLayout #outfitCard\n.*\n.*\"Beach day\"\n.*\"alice\"", outfits);
            Assert.Matches("#recyclerGallery items \\d+\n.*\\[0\\].*\n.*\n.*\"Beach day\"", After(output, "screen", 5));
            Assert.Equal("start: ShareActivity", After(output, "tap shareBtn"));
            Assert.Contains("#productTitle \"Cable Knit Sweater\"", After(output, "screen", 6));

            // The shared PNG, read through Local from the path in the chooser's content URI, must
            // be a square whose side is the outfit image's height, white at two corners and not
            // white at its centre.
            var source = SKBitmap.Decode(await new HttpClient().GetByteArrayAsync(Regex.Match(outfits, "#outfitImage (\\S+)").Groups[1].Value));
            var png = SKBitmap.Decode(Local(chooser.Groups[1].Value));
            Assert.Equal((source.Height, source.Height), (png.Width, png.Height));
            Assert.Equal(SKColors.White, png.GetPixel(0, 0));
            Assert.Equal(SKColors.White, png.GetPixel(png.Width - 1, png.Height - 1));
            Assert.NotEqual(SKColors.White, png.GetPixel(png.Width / 2, png.Height / 2));
        }
    }
}
