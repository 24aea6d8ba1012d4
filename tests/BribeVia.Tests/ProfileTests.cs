/*
 * Drives the app through scripted commands to check the profile tab: the signed-out prompt,
 * sign-in with a wrong and then a right password, a session that survives a restart after its
 * token expires, following and unfollowing another user, and the crash report. Each test starts
 * the server with optional settings, sends commands through Run, and slices the printed output
 * with After, whose run number counts repeats of the same command from 1. Some results are also
 * read from files in the device folder through Local.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace BribeVia.Tests
{
    public class ProfileTests : DeviceTest
    {
        [Fact]
        public async Task SignedOutProfileAsksToSignIn()
        {
            await Start();
            // The three "screen" commands are runs 1 to 3 for After, and the third comes after
            // tapping the following button while signed out.
            var output = await Run("tap Profile", "tap FAVORITES", "screen", "tap loginButton", "screen", "back", "tap profileFollowingButton", "screen");
            Assert.Contains("[FAVORITES]\n      ViewPager #profilePager page 1/2\n        TextView \"Sign in to see your outfits and favorites.\"\n        Button #loginButton", After(output, "screen"));
            Assert.Equal("start: LoginActivity", After(output, "tap loginButton"));
            // The login message must appear on the screen reached from the following button, not
            // only from the login button.
            Assert.Contains("#loginMessage \"The user must be logged in", After(output, "screen", 3));
        }

        [Fact]
        public async Task SignInLoadsProfileAndStaysAfterRestartWithTheTokenRefreshed()
        {
            // Tokens live two seconds here, so the 2.1 s wait below outlasts the token saved at
            // sign-in.
            await Start("--TokenLifetimeSeconds=2");
            var output = await Run("tap Profile", "tap loginButton", "type loginUsername carol", "type loginPassword nope", "tap loginSubmit", "screen",
                "type loginPassword carol123", "tap loginSubmit", "screen", "tap FAVORITES", "screen");
            Assert.Contains("#loginMessage \"Login failed: wrong username or password.\"", After(output, "screen"));
            // The second screen follows the right password: MainActivity is back, showing 12
            // gallery items and no loading message.
            var outfits = After(output, "screen", 2);
            Assert.Contains("MainActivity\n", outfits);
            Assert.Contains("RecyclerView #recyclerGallery items 12", outfits);
            Assert.DoesNotContain("#loaded_list_message_text", outfits);
            Assert.Contains("items 0\n          TextView #infoMessage \"You don't have any favorites yet.", After(output, "screen", 3));
            // The saved token text is kept to compare against after the restart.
            var token = File.ReadAllText(Local("local/token.json"));
            Assert.Contains("\"access_token\"", token);

            // A new Run is a fresh app start with the saved token already expired; it must still
            // show carol and must have rewritten token.json.
            await Task.Delay(2100);
            output = await Run("tap Profile", "screen");
            Assert.Contains("TextView #outfitAuthor \"carol\"", After(output, "screen"));
            Assert.NotEqual(token, File.ReadAllText(Local("local/token.json")));
        }

        [Fact]
        public async Task UserListsOpenProfilesWhoseFollowButtonToggles()
        {
            await Start();
            // The screens in order are carol's following list, her followers, alice's favorites,
            // alice after follow, alice's followers, alice after unfollow and her followers again,
            // runs 1 to 7.
            var output = await Run("tap Profile", "tap loginButton", "type loginUsername carol", "type loginPassword carol123", "tap loginSubmit",
                "tap profileFollowingButton", "screen", "back", "tap profileFollowersButton", "screen",
                "tap alice", "tap FAVORITES", "screen", "tap FollowBtn", "screen", "tap FollowersButton", "screen", "back",
                "tap FollowBtn", "screen", "tap FollowersButton", "screen");
            Assert.Contains("items 0\n    TextView #CenteredMessageText \"You haven't followed anyone yet.", After(output, "screen"));
            Assert.Contains("items 1\n      [0] TextView #userName \"alice\"", After(output, "screen", 2));
            var alice = After(output, "screen", 3);
            Assert.Contains("Toolbar #toolbar \"alice\"", alice);
            Assert.Contains("#FollowBtn \"FOLLOW\"", alice);
            Assert.Contains("#favoritesProfileGrid items 5", alice);
            Assert.Contains("#FollowBtn \"UNFOLLOW\"", After(output, "screen", 4));
            // Following adds carol to alice's followers after bob; unfollowing leaves bob alone in
            // run 7.
            Assert.Contains("items 2\n      [0] TextView #userName \"bob\"\n      [1] TextView #userName \"carol\"", After(output, "screen", 5));
            Assert.Contains("#FollowBtn \"FOLLOW\"", After(output, "screen", 6));
            Assert.Contains("items 1\n      [0] TextView #userName \"bob\"", After(output, "screen", 7));
        }

        [Fact]
        public async Task CrashReportCarriesTheLogFile()
        {
            await Start();
            Directory.CreateDirectory(Local("local"));
            // A cut-off token file makes the start fail in Newtonsoft.Json; the copy in
            // files/error must then equal the running log exactly.
            File.WriteAllText(Local("local/token.json"), "{\"access_token\":");
            var output = await Run("screen");
            Assert.Contains("crash: Newtonsoft.Json.", output);
            var log = File.ReadAllText(Local("files/logs/bribevia.log"));
            Assert.Contains("INFO BribeVia MainActivity created", log);
            Assert.Equal(log, File.ReadAllText(Local("files/error/log.txt")));
        }
    }
}
