/*
 * Starts the server app in-process with extra settings, creates a temporary device folder, and
 * publishes both through environment variables before creating a new Api in Constants.OsApi. Tests
 * run one at a time because those variables and the static Api are shared by the whole process.
 * Disposal stops the server and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BribeVia.Repository;
using BribeVia.Service;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BribeVia.Tests
{
    // Each test starts the server replacement in-process and points the core and a fresh device folder at it.
    public abstract class ServerTest : IAsyncLifetime
    {
        WebApplication _server;
        string _dir;

        protected async Task Start(params string[] settings)
        {
            // Port 0 lets the system pick a free port; the bound address is read back from Urls
            // after StartAsync.
            _server = Server.ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" }.Concat(settings).ToArray());
            await _server.StartAsync();
            _dir = Directory.CreateTempSubdirectory("bribevia-").FullName;
            Environment.SetEnvironmentVariable("BRIBEVIA_DEVICE_DIR", _dir);
            Environment.SetEnvironmentVariable("BRIBEVIA_BASE_URL", _server.Urls.First() + "/");
            Constants.OsApi = new Api();
        }

        // A path in this test's device folder.
        protected string Local(string path) => Path.Combine(_dir, path);

        protected static async Task Until(Func<bool> done)
        {
            // Polls up to 200 times, 50 ms apart (about 10 s), then asserts the condition once
            // more.
            for (var i = 0; i < 200 && !done(); i++)
                await Task.Delay(50);
            Assert.True(done());
        }

        protected static async Task<UserProfile> SignIn(string username, string password)
        {
            // Cleared so the wait below sees the profile loaded by this sign-in rather than an
            // earlier one.
            Constants.OsApi.Profile = null;
            Assert.NotNull(await Constants.OsApi.GetAuthToken(username, password));
            await Until(() => Constants.OsApi.Profile?.Favorites != null);
            return Constants.OsApi.Profile;
        }

        public Task InitializeAsync() => Task.CompletedTask;

        public async Task DisposeAsync()
        {
            if (_server != null)
                await _server.DisposeAsync();
            // Failures are ignored, including a null _dir when Start was never called.
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }
    }
}
