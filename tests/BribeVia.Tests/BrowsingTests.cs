/*
 * Drives browsing flows on the device and checks its text dumps: grids that page on scroll and
 * open authors or outfits, product sort and category filters feeding the builder, a favourite that
 * needs sign-in and lasts into a later run, and another user's favourites paged while signed out.
 * Card returns one card's text from its "[n] " marker to the next one's, and throws when marker n
 * is absent.
 */
using System.Threading.Tasks;
using Xunit;

namespace BribeVia.Tests
{
    public class BrowsingTests : DeviceTest
    {
        // The nth card of a grid on a screen.
        static string Card(string screen, int n) => screen.Split($"[{n}] ")[1].Split($"[{n + 1}] ")[0];

        [Fact]
        public async Task DiscoverAndOutfitsLoadPageTwoAndOpenAuthorAndOutfit()
        {
            await Start();
            var output = await Run("tap Discover", "scroll recyclerGallery", "scroll recyclerGallery", "screen", "tap outfitAuthor 2", "screen", "back",
                "tap Outfits", "scroll recyclerGallery", "scroll recyclerGallery", "screen", "tap outfitCard 3", "screen");
            var discover = After(output, "screen");
            // 42 is the outfit total that CoreTests reads across the server's pages, so the two
            // scrolls must have brought in the outfits past the first page.
            Assert.Contains("items 42", discover);
            Assert.Contains("[41] LinearLayout #outfitCard", discover);
            // The expectations pair tap outfitAuthor 2 with card [1] and, below, tap outfitCard 3
            // with card [2], so the tap index is one above the dump's marker.
            Assert.Contains("TextView #outfitAuthor \"bob\"", Card(discover, 1));
            Assert.Contains("ProfileActivity\n  Toolbar #toolbar \"bob\"", After(output, "screen", 2));
            var outfits = After(output, "screen", 3);
            Assert.Contains("[41] LinearLayout #outfitCard", outfits);
            // The title is kept as dumped, quotes included, up to its line end, and must reappear
            // verbatim in the opened outfit's toolbar.
            var title = Card(outfits, 2).Split("#outfitTitle ")[1].Split('\n')[0];
            Assert.Contains("OutfitActivity\n  Toolbar #toolbar " + title + " home", After(output, "screen", 4));
        }

        [Fact]
        public async Task ProductsFilterSortAndLoadIntoTheBuilder()
        {
            await Start();
            var output = await Run("tap Products", "screen", "menu miOutfitsSort", "tap bestsellerRadioButton", "screen", "tap productCheck",
                "tap filterFab", "screen", "tap bottoms", "tap Skirts", "tap productCheck", "screen", "tap load", "screen",
                "tap Products", "tap loadAll", "screen");
            var newest = After(output, "screen");
            var best = After(output, "screen", 2);
            Assert.True(newest.IndexOf("Silk Camisole") < newest.IndexOf("Wool Blazer"));
            Assert.True(best.IndexOf("Wool Blazer") < best.IndexOf("Silk Camisole"));
            Assert.Contains("drawer:\n  NonSwipeableViewPager #left_drawer page 3/5\n    ExpandableListView #lvExp\n      [0] TextView #listItem \"headwears\"", After(output, "screen", 3));
            var skirts = After(output, "screen", 4);
            Assert.Contains("items 2", skirts);
            Assert.DoesNotContain("Blazer", skirts);
            // The button counts the checked products, one from the bestselling list and one skirt;
            // the builder then shows them in top and bottom at page 10, and loadAll puts the skirt
            // at page 0.
            Assert.Contains("Button #load \"Load (2)\"", skirts);
            var builder = After(output, "screen", 5);
            Assert.Equal("10 Wool Blazer", Shows(builder, "top"));
            Assert.Equal("10 Mini Skirt", Shows(builder, "bottom"));
            Assert.Equal("0 Mini Skirt", Shows(After(output, "screen", 6), "bottom"));
        }

        [Fact]
        public async Task HeartAsksToSignInThenFavouritesAndSurvivesARestart()
        {
            await Start();
            var output = await Run("tap Outfits", "tap favoriteButton", "type loginUsername carol", "type loginPassword carol123", "tap loginSubmit",
                "tap Outfits", "tap bob", "back", "tap favoriteButton", "screen", "tap Profile", "tap FAVORITES", "screen");
            Assert.Contains("start: LoginActivity", output);
            var card = Card(After(output, "screen"), 0);
            Assert.Contains("favoriteButton selected", card);
            var title = card.Split("#outfitTitle ")[1].Split('\n')[0];
            var favorites = After(output, "screen", 2);
            Assert.Contains("favoritesProfileGrid items 1", favorites);
            Assert.Contains(title, favorites);

            // A second Run must still show the heart set in the first, then clear it with one tap
            // and leave no favourites.
            output = await Run("tap Outfits", "screen", "tap favoriteButton", "screen", "tap Profile", "tap FAVORITES", "screen");
            Assert.Contains("favoriteButton selected", Card(After(output, "screen"), 0));
            Assert.DoesNotContain("selected", Card(After(output, "screen", 2), 0));
            Assert.Contains("favoritesProfileGrid items 0", After(output, "screen", 3));
        }

        [Fact]
        public async Task AnotherUsersFavouritesPageOnWhileSignedOut()
        {
            await Start();
            var p = await SignIn("carol", "carol123");
            var outfits = new BribeVia.Service.OutfitLoader();
            await outfits.LoadMoreItems(14);
            foreach (var o in outfits.Outfits)
                await p.AddFavorite(o, true);
            // The 14 favourites are set through the core API while carol is signed in; deleting
            // the saved token file makes the app run without a session.
            System.IO.File.Delete(Local("local/token.json"));
            var output = await Run("tap Outfits", "tap carol", "tap FAVORITES", "scroll favoritesProfileGrid", "screen");
            Assert.DoesNotContain("crash", output);
            Assert.Contains("#favoritesProfileGrid items 14", After(output, "screen"));
        }
    }
}
