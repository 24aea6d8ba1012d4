// Stand-in for the app's web service: the routes the app calls, answered from in-memory data seeded from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace BribeVia.Server
{
    /// <summary>
    /// Builds an ASP.NET Core app that loads users, sections, products, outfits and favourites from
    /// an embedded data.json, and PNGs from other resources, into memory. Each route reads or
    /// changes those lists under a lock on the data object and returns JSON or an IResult. The
    /// password and refresh routes issue random access and refresh tokens kept in two dictionaries;
    /// access tokens last TokenLifetimeSeconds (3600 unless configured), and a refresh token is
    /// removed when redeemed. Auth routes answer 401 when access_token is unknown or expired. Lists
    /// are paged by limit (36 by default, at least 1) and page (from 0).
    /// </summary>
    class Data
    {
        public List<UserRow> Users;
        public Dictionary<string, Dictionary<string, string>> Sections;
        public List<ProductRow> Products;
        public List<OutfitRow> Outfits;
        public List<FavoriteRow> Favorites;
    }
    class UserRow { public int Id; public string Username, Password; public List<int> Following; }
    class ProductRow { public int Id, Cat, Rank; public string Title, Image; public DateTime Created; }
    class OutfitRow { public int Id, User; public string Title, Image; public DateTime Created; public int[] Pieces; }
    class FavoriteRow { public int Id, User, Object_id; public string Object; public DateTime Created; }

    public static class ServerApp
    {
        public static WebApplication Create(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var life = app.Configuration.GetValue("TokenLifetimeSeconds", 3600);
            var asm = typeof(ServerApp).Assembly;
            var d = JsonSerializer.Deserialize<Data>(asm.GetManifestResourceStream("data.json"), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
            var images = asm.GetManifestResourceNames().Where(n => n.EndsWith(".png")).ToDictionary(n => n, n =>
            {
                var m = new MemoryStream();
                asm.GetManifestResourceStream(n).CopyTo(m);
                return m.ToArray();
            });
            var access = new Dictionary<string, (int User, DateTime Expires)>();
            var refresh = new Dictionary<string, int>();

            string Q(HttpContext c, string k) => (c.Request.HasFormContentType ? c.Request.Form[k] : c.Request.Query[k]).ToString();
            int N(HttpContext c, string k, int none) => int.TryParse(Q(c, k), out var v) ? v : none;
            string R(HttpContext c, string k) => (string)c.Request.RouteValues[k];
            string B(HttpContext c) => c.Request.Scheme + "://" + c.Request.Host + "/";
            UserRow U(int id) => d.Users.Find(u => u.Id == id);
            ProductRow P(int id) => d.Products.Find(p => p.Id == id);
            object Ref(UserRow u) => new { id = u.Id, username = u.Username };
            object Item(string b, ProductRow p)
            {
                if (p == null)
                    return null;
                var cat = p.Cat.ToString();
                var s = d.Sections.First(x => x.Value.ContainsKey(cat));
                var img = b + p.Image;
                return new
                {
                    id = p.Id.ToString(), asin = "B" + p.Id.ToString("D9"), title = p.Title, detail_page_u_r_l = b + "item/" + p.Id,
                    large_image = img, medium_image = img, small_image = img, scale = 100, x = 0, scale_category = 100, x_category = 0,
                    created = p.Created, sections = new[] { new { name = s.Key, categories = new[] { new { id = cat, name = s.Value[cat] } } } }
                };
            }
            object Outfit(string b, OutfitRow o) => new
            {
                id = o.Id.ToString(), title = o.Title, image = o.Image, headwear = Item(b, P(o.Pieces[0])), top = Item(b, P(o.Pieces[1])),
                bottom = Item(b, P(o.Pieces[2])), shoes = Item(b, P(o.Pieces[3])), accessory = Item(b, P(o.Pieces[4])), user = Ref(U(o.User))
            };
            object Fav(FavoriteRow f) => new { id = f.Id, value = true, created = f.Created, @object = "Dis\\MainBundle\\Entity\\" + (f.Object == "outfit" ? "Outfit" : "Item"), object_id = f.Object_id.ToString() };
            IEnumerable<FavoriteRow> Favs(int user) => d.Favorites.Where(f => f.User == user).OrderByDescending(f => f.Created);
            List<T> Page<T>(HttpContext c, IEnumerable<T> all, out int pages)
            {
                var list = all.ToList();
                int limit = Math.Max(1, N(c, "limit", 36)), page = Math.Max(0, N(c, "page", 0));
                pages = (list.Count + limit - 1) / limit;
                return list.Skip(page * limit).Take(limit).ToList();
            }
            // Answers are built and serialized under one lock, as requests run concurrently.
            void Map(string path, Func<HttpContext, object> f, string method = "GET") => app.MapMethods(path, new[] { method }, (HttpContext c) =>
            {
                lock (d)
                {
                    var r = f(c);
                    return r as IResult ?? Results.Text(JsonSerializer.Serialize(r), "application/json");
                }
            });
            void Auth(string path, Func<HttpContext, UserRow, object> f) => Map(path, c =>
                access.TryGetValue(Q(c, "access_token"), out var t) && t.Expires > DateTime.UtcNow ? f(c, U(t.User)) : Results.Unauthorized());
            object Issue(int user)
            {
                var t = new { access_token = Guid.NewGuid().ToString("N"), expires_in = life, token_type = "bearer", scope = "user", refresh_token = Guid.NewGuid().ToString("N") };
                access[t.access_token] = (user, DateTime.UtcNow.AddSeconds(life));
                refresh[t.refresh_token] = user;
                return t;
            }

            // Token requests are POSTs whose fields come in a form body, as OAuth 2 asks.
            Map("/oauth/v2/token/facebook", c => Q(c, "grant_type") == "password" && d.Users.Find(u => u.Username == Q(c, "username") && u.Password == Q(c, "password")) is UserRow u
                ? Issue(u.Id) : Results.BadRequest(new { error = "invalid_grant" }), "POST");
            Map("/oauth/v2/token", c => Q(c, "grant_type") == "refresh_token" && refresh.Remove(Q(c, "refresh_token"), out var u)
                ? Issue(u) : Results.BadRequest(new { error = "invalid_grant" }), "POST");
            Auth("/api/user", (c, u) => new { id = u.Id });
            Map("/user/{id:int}", c => U(int.Parse(R(c, "id"))) is UserRow u ? new
            {
                user = new { id = u.Id, username = u.Username, followers = d.Users.Where(x => x.Following.Contains(u.Id)).Select(Ref), following = u.Following.Select(i => Ref(U(i))) },
                favorites = Favs(u.Id).Select(Fav)
            } : Results.NotFound());
            Map("/user/{id:int}/favorites", c => new
            {
                favorites_objects = Page(c, Favs(int.Parse(R(c, "id"))).Select(f => f.Object == "outfit" ? Outfit(B(c), d.Outfits.Find(o => o.Id == f.Object_id)) : Item(B(c), P(f.Object_id))), out _)
            });
            Map("/json/outfits", c =>
            {
                var user = N(c, "user", 0);
                var list = Page(c, d.Outfits.Where(o => user == 0 || o.User == user).OrderByDescending(o => o.Created), out var pages);
                return new { outfits = list.Select(o => Outfit(B(c), o)), total_pages = pages };
            });
            // Discover puts the most favourited outfits first, then the newest.
            Map("/json/discover", c => new
            {
                cards = Page(c, d.Outfits.OrderByDescending(o => d.Favorites.Count(f => f.Object == "outfit" && f.Object_id == o.Id)).ThenByDescending(o => o.Created), out _).Select(o => Outfit(B(c), o))
            });
            Map("/json/items", c =>
            {
                var cats = Q(c, "cat").Split(',', StringSplitOptions.RemoveEmptyEntries);
                var all = d.Products.Where(p => cats.Length == 0 || cats.Contains(p.Cat.ToString()));
                all = Q(c, "sort") == "bestselling" ? all.OrderBy(p => p.Rank) : all.OrderByDescending(p => p.Created);
                return new { items = Page(c, all, out _).Select(p => Item(B(c), p)) };
            });
            Map("/", c => new
            {
                items = d.Sections.ToDictionary(s => s.Key == "shoes" ? "shoe" : s.Key, s => d.Products.Where(p => s.Value.ContainsKey(p.Cat.ToString())).Select(p => Item(B(c), p)))
            });
            Auth("/api/create-outfit", (c, u) =>
            {
                var o = new OutfitRow
                {
                    Id = d.Outfits.Max(x => x.Id) + 1, User = u.Id, Title = Q(c, "title"), Created = DateTime.UtcNow,
                    Pieces = new[] { "headwear", "top", "bottom", "shoe", "accessory" }.Select(k => N(c, k, 0)).ToArray()
                };
                o.Image = d.Outfits[o.Id % d.Outfits.Count].Image;
                d.Outfits.Add(o);
                return Outfit(B(c), o);
            });
            Auth("/api/add-favorite", (c, u) =>
            {
                var kind = Q(c, "postobject");
                var id = N(c, "postid", 0);
                if (kind == "outfit" ? !d.Outfits.Exists(o => o.Id == id) : kind != "item" || P(id) == null)
                    return Results.NotFound();
                var mine = d.Favorites.Find(f => f.User == u.Id && f.Object == kind && f.Object_id == id);
                if (Q(c, "action") != "true")
                    d.Favorites.Remove(mine);
                else if (mine == null)
                    d.Favorites.Add(new FavoriteRow { Id = d.Favorites.Select(f => f.Id).DefaultIfEmpty().Max() + 1, User = u.Id, Object = kind, Object_id = id, Created = DateTime.UtcNow });
                return new { favorites = Favs(u.Id).Select(Fav) };
            });
            Auth("/api/follow", (c, u) =>
            {
                var id = N(c, "follow_id", 0);
                if (U(id) == null || id == u.Id)
                    return Results.NotFound();
                u.Following.Remove(id);
                if (Q(c, "action") == "true")
                    u.Following.Add(id);
                return new { following = u.Following.Select(i => Ref(U(i))) };
            });
            Map("/images/{name}", c => images.TryGetValue(R(c, "name"), out var png) ? Results.Bytes(png, "image/png") : Results.NotFound());
            return app;
        }
    }
}
