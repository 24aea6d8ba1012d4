using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BribeVia.Repository;
using BribeVia.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BribeVia.Tests
{
    public class CoreTests : ServerTest
    {
        [Fact]
        public async Task SignInLoadsProfileWithFavorites()
        {
            await Start();
            // The server answers a wrong password with 400 invalid_grant, which GetAuthToken must
            // turn into null.
            Assert.Null(await Constants.OsApi.GetAuthToken("alice", "wrong"));
            var p = await SignIn("alice", "alice123");
            Assert.Equal("alice", p.Username);
            Assert.Equal(new[] { 2, 3 }, p.Following.Select(u => u.Id));
            var favorites = new FavoriteLoader(p);
            // Two favourites a page, capped at five pages in case CanLoadMoreItems stays true; the
            // count check then needs all of alice's favourites within those ten.
            for (var pages = 0; favorites.CanLoadMoreItems && pages < 5; pages++)
                await favorites.LoadMoreItems(2);
            Assert.Equal(p.Favorites.Count, favorites.ItemCards.Count);
            Assert.Contains(favorites.ItemCards, x => x is Outfit o && p.Favorited(o));
            Assert.Contains(favorites.ItemCards, x => x is ProductItem i && p.Favorited(i));
        }

        [Fact]
        public async Task ExpiredTokenIsRefreshed()
        {
            // The argument sets the server's TokenLifetimeSeconds to 2, so after the 2.2 s wait
            // the old token gets 401; answering id 2 needs a new token, which the changed
            // access_token confirms.
            await Start("--TokenLifetimeSeconds=2");
            await SignIn("bob", "bob123");
            var old = Constants.OsApi.UserToken.access_token;
            await Task.Delay(2200);
            var answer = await Util.SendAuthenticatedRequest("api/user", new Dictionary<string, string>());
            Assert.Equal(2, (int)JObject.Parse(answer)["id"]);
            Assert.NotEqual(old, Constants.OsApi.UserToken.access_token);
        }

        [Fact]
        public async Task OutfitPagingEndsAtTotalPages()
        {
            await Start();
            var loader = new OutfitLoader();
            var pages = 0;
            // With 42 outfits and a limit of 36 the server reports (42 + 35) / 36 = 2 pages, so
            // loading must stop after two calls holding 36 + 6 distinct outfits.
            for (; loader.CanLoadMoreItems && pages < 5; pages++)
                await loader.LoadMoreItems(36);
            Assert.Equal(2, pages);
            Assert.Equal(42, loader.Outfits.Select(o => o.Id).Distinct().Count());
            var carols = new OutfitLoader(new User { Id = 3 });
            await carols.LoadMoreItems(36);
            Assert.All(carols.Outfits, o => Assert.Equal("carol", o.User.Username));
        }

        [Fact]
        public async Task AFailedPageIsAskedForAgainWithinSeconds()
        {
            await Start();
            var server = Environment.GetEnvironmentVariable("BRIBEVIA_BASE_URL");
            var p = await SignIn("alice", "alice123");
            var outfits = new OutfitLoader();
            var discover = new DiscoverLoader();
            var items = new ProductItemLoader();
            var favorites = new FavoriteLoader(p);
            Task LoadAll() => Task.WhenAll(outfits.LoadMoreItems(2), discover.LoadMoreItems(2), items.LoadMoreItems(2), favorites.LoadMoreItems(2));
            // The test relies on the client reading BRIBEVIA_BASE_URL per request: a wrong path
            // gives failing pages, and port 1 a refused connection that must end within the 30 s
            // bound.
            Environment.SetEnvironmentVariable("BRIBEVIA_BASE_URL", server + "missing/");
            await LoadAll();
            Assert.False(outfits.IsBusy || discover.IsBusy || items.IsBusy || favorites.IsBusy);
            Environment.SetEnvironmentVariable("BRIBEVIA_BASE_URL", "http://127.0.0.1:1/");
            var refused = outfits.LoadMoreItems(2);
            Assert.Same(refused, await Task.WhenAny(refused, Task.Delay(30000)));
            Environment.SetEnvironmentVariable("BRIBEVIA_BASE_URL", server);
            await LoadAll();
            // One good load each must yield page value 0 and two cards, so the failed attempts
            // neither moved the page forward nor left cards behind.
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { outfits.CurrentPageValue, discover.CurrentPageValue, items.CurrentPageValue, favorites.CurrentPageValue });
            Assert.Equal(new[] { 2, 2, 2, 2 }, new[] { outfits.Outfits.Count, discover.ItemCards.Count, items.ProductItems.Count, favorites.ItemCards.Count });
        }

        [Fact]
        public async Task ProductsByCategoryAndSort()
        {
            await Start();
            var newest = new ProductItemLoader();
            var best = new ProductItemLoader { ProductsSort = "bestselling" };
            await newest.LoadMoreItems(36);
            await best.LoadMoreItems(36);
            Assert.All(newest.ProductItems, p => Assert.Equal("top", p.Sections[0].Name));
            // Same ids in another order: newest sorts by creation time and bestselling by rank,
            // and every top fits within one 36-item page.
            Assert.NotEqual(newest.ProductItems.Select(p => p.Id), best.ProductItems.Select(p => p.Id));
            Assert.Equal(newest.ProductItems.Select(p => p.Id).OrderBy(x => x), best.ProductItems.Select(p => p.Id).OrderBy(x => x));
            var boots = new ProductItemLoader { Categories = new[] { "46" } };
            await boots.LoadMoreItems(36);
            Assert.Equal(new[] { "Boots" }, boots.ProductItems.Select(p => p.Sections[0].Categories[0].Name).Distinct());
        }

        [Fact]
        public async Task FavoriteAddAndRemove()
        {
            await Start();
            var p = await SignIn("carol", "carol123");
            Assert.Empty(p.Favorites);
            var loader = new OutfitLoader();
            await loader.LoadMoreItems(1);
            var outfit = loader.Outfits[0];
            await p.AddFavorite(outfit, true);
            await p.AddFavorite(outfit.Top, true);
            // Signing in again reloads the profile from the server, so the checks read the
            // favourites as the server stored them.
            p = await SignIn("carol", "carol123");
            Assert.True(p.Favorited(outfit) && p.Favorited(outfit.Top));
            await p.AddFavorite(outfit, false);
            p = await SignIn("carol", "carol123");
            Assert.False(p.Favorited(outfit));
            Assert.True(p.Favorited(outfit.Top));
        }

        [Fact]
        public async Task FollowToggles()
        {
            await Start();
            await SignIn("carol", "carol123");
            var alice = await Constants.OsApi.GetUserProfile(1);
            // Follow toggles: true when the call starts following alice, false when the second
            // call stops; carol is user 3.
            Assert.True(await Util.Follow(alice));
            Assert.Contains((await Constants.OsApi.GetUserProfile(1)).Followers, u => u.Id == 3);
            Assert.False(await Util.Follow(alice));
            Assert.DoesNotContain((await Constants.OsApi.GetUserProfile(1)).Followers, u => u.Id == 3);
        }

        [Fact]
        public async Task CreatedOutfitComesFirst()
        {
            await Start();
            var p = await SignIn("bob", "bob123");
            // Pieces go in as headwear, top, bottom, shoe and accessory ids; the server gives the
            // outfit the next id and the current time, so the newest-first list puts it first.
            var created = JObject.Parse(await p.CreateOutfit("Test look", "1", "4", "7", "10", "13", "", "", "", "", ""));
            var loader = new OutfitLoader();
            await loader.LoadMoreItems(36);
            var o = loader.Outfits[0];
            Assert.Equal((string)created["id"], o.Id);
            Assert.Equal("Test look", o.Title);
            Assert.Equal("bob", o.User.Username);
            Assert.Equal(new[] { "1", "4", "7", "10", "13" }, new[] { o.Headwear, o.Top, o.Bottom, o.Shoes, o.Accessory }.Select(i => i.Id));
        }

        [Fact]
        public async Task BuilderItemsFromBundleThenFromDownload()
        {
            await Start();
            var bundled = new CreateLoader();
            await bundled.LoadItems();
            // The bundled list holds 3 shoes; after DownloadNewItems a new loader reads 8 from the
            // cache, and its first three tops keep the bundled ids and titles in order.
            Assert.Equal(3, bundled.ShoeProductItems.Count);
            Assert.Equal("Striped Linen Tee", bundled.TopProductItems[0].Title);
            await bundled.DownloadNewItems();
            var cached = new CreateLoader();
            await cached.LoadItems();
            Assert.Equal(8, cached.ShoeProductItems.Count);
            Assert.Equal(bundled.TopProductItems.Select(i => i.Id + i.Title), cached.TopProductItems.Take(3).Select(i => i.Id + i.Title));
        }
    }
}
