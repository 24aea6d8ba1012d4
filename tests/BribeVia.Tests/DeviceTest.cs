using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BribeVia.Tests
{
    // Runs the app's start (the example) as its own process on the device stand-in, against this
    // test's server and device folder, so each run is a fresh start of the app.
    public abstract class DeviceTest : ServerTest
    {
        protected static async Task<string> Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "BribeVia.Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var app = Process.Start(start);
            var output = app.StandardOutput.ReadToEndAsync();
            var errors = app.StandardError.ReadToEndAsync();
            await app.StandardInput.WriteAsync(string.Join("\n", commands.Append("quit")) + "\n");
            app.StandardInput.Close();
            if (!app.WaitForExit(120000))
                app.Kill(true);
            await errors;
            return await output;
        }

        // The output of the command given (its first run when it repeats), up to the next command.
        protected static string After(string output, string command, int run = 1)
        {
            var parts = output.Split("> " + command + "\n");
            Assert.True(parts.Length > run, "no output of: " + command);
            return parts[run].Split("\n> ")[0];
        }

        // "page title" of a builder section on a screen.
        protected static string Shows(string screen, string section)
        {
            var m = Regex.Match(screen, "#" + section + "ViewPager page (\\d+)/\\d+\n.*\n.*\"(.*)\"");
            return m.Groups[1].Value + " " + m.Groups[2].Value;
        }
    }
}
