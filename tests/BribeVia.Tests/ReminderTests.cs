/*
 * Checks the periodic reminder by moving the device clock with "time" commands, reading the posted
 * notification, tapping it and checking where it leads. The work runs once when the app opens and
 * again every 72 h of device time, and it alternates two kinds of reminder. Steps builds eight
 * clock jumps so both kinds appear, and Titles pulls quoted titles from a screen dump to compare
 * product lists.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using BribeVia.Service;
using Xunit;

namespace BribeVia.Tests
{
    public class ReminderTests : DeviceTest
    {
        /// <summary>
        /// Unix milliseconds that many hours from now; taken before and after Run, In(72) brackets
        /// a time written by a device clock 72 h ahead.
        /// </summary>
        static long In(int hours) => DateTimeOffset.UtcNow.AddHours(hours).ToUnixTimeMilliseconds();

        [Fact]
        public async Task TheWorkRemindsWhenDueAndTheUserIsAwayADayAndLogsIt()
        {
            await Start();
            var before = In(72);
            // The work runs on enqueue (the app just opened), then every 72 h of the device clock.
            var output = await Run("screen", "time +48h", "screen", "time +24h", "screen");
            var after = In(72);
            Assert.DoesNotContain("notification:", After(output, "screen"));
            Assert.DoesNotContain("notification:", After(output, "screen", 2));
            Assert.Matches("notification: \"(New Outfits!|Can you improve this outfit\\?)\"", After(output, "screen", 3));
            // The notificationLog long in the shared-preferences XML must fall between those
            // bounds, so it was written when the clock reached +72 h.
            var log = (long)XElement.Load(Local("prefs/MyPrefsFile.xml")).Elements("long").Single(e => (string)e.Attribute("name") == "notificationLog").Attribute("value");
            Assert.InRange(log, before, after);
        }

        // 72 h is the work's interval and the length of each kind's turn, so each step (1.08 s more, to be past due) brings
        // the work once more and eight such steps see both kinds.
        static string[] Steps(params string[] step) => Enumerable.Repeat(step.Prepend("time +72.0003h"), 8).SelectMany(s => s).ToArray();

        /// <summary>
        /// Returns the quoted text after each match of before, in screen order.
        /// </summary>
        static string[] Titles(string screen, string before) => Regex.Matches(screen, before + " \"(.+)\"").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public async Task EachReminderLeadsWhereItSays()
        {
            await Start();
            var loader = new OutfitLoader();
            // Loads 36 outfits directly so a reminder's outfit can be found by title; Single
            // throws unless exactly one of them matches.
            await loader.LoadMoreItems(36);
            var output = await Run(Steps("screen", "notification", "screen", "back", "screen"));
            var kinds = new System.Collections.Generic.HashSet<string>();
            for (var i = 0; i < 8; i++)
            {
                // Each step yields three screens: 3i+1 shows the notification, 3i+2 what tapping
                // it opened, 3i+3 the screen after back; the tap's own output is notification run
                // i+1.
                var note = Regex.Match(After(output, "screen", 3 * i + 1), "notification: \"(.+?)\" \"(.+)\"").Groups;
                var shown = After(output, "screen", 3 * i + 2);
                kinds.Add(note[1].Value);
                if (note[1].Value == "New Outfits!")
                {
                    Assert.Equal("start: SplashActivity\nstart: MainActivity", After(output, "notification", i + 1));
                    Assert.Contains("BottomBar Profile | Discover | Create | Products | [Outfits]", shown);
                    continue;
                }
                Assert.Equal("Can you improve this outfit?", note[1].Value);
                Assert.Equal("start: MainActivity\nstart: OutfitActivity", After(output, "notification", i + 1));
                var o = loader.Outfits.Single(x => x.Title == note[2].Value);
                // The outfit screen must list its title, image URL and author, then the five
                // products in the order headwear, top, bottom, shoes, accessory.
                Assert.StartsWith($"OutfitActivity\n  Toolbar #toolbar \"{o.Title}\" home menu: improve\n  ImageViewAsync #outfitImage {o.ImageUrl()}\n  TextView #outfitAuthor \"{o.User.Username}\"\n", shown);
                Assert.Equal(new[] { o.Headwear, o.Top, o.Bottom, o.Shoes, o.Accessory }.Select(p => p.Title), Titles(shown, "#productTitle"));
                Assert.StartsWith("MainActivity\n", After(output, "screen", 3 * i + 3));
            }
            Assert.Equal(2, kinds.Count);
            // Each reminder opens a MainActivity, which must not queue the work a second time.
            Assert.Equal(8, Regex.Matches(System.IO.File.ReadAllText(Local("files/logs/bribevia.log")), "App wasnt opened recently").Count);
        }

        [Fact]
        public async Task ImproveOpensTheOutfitInTheBuilder()
        {
            await Start();
            // Each step yields two screens: 2n-1 after the notification opens, 2n after the
            // improve menu item.
            var output = await Run(Steps("notification", "screen", "menu improve", "screen"));
            // i is the first step whose notification opened an OutfitActivity; First throws if
            // none of the eight did.
            var i = Enumerable.Range(1, 8).First(n => After(output, "notification", n).EndsWith("start: OutfitActivity"));
            var builder = After(output, "screen", 2 * i);
            Assert.StartsWith("MainActivity\n  Toolbar #toolbar \"Create\"", builder);
            // Each builder section must sit on page 10 with a gallery title equal to the outfit's
            // product titles, in the same order.
            Assert.Equal(Titles(After(output, "screen", 2 * i - 1), "#productTitle"), Titles(builder, "page 10/.*\n.*\n.*#galleryTitle"));
        }
    }
}
