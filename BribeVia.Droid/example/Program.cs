// The host's part only: launches the app's main launcher activity on the device and hands it standard input.
using System;
using Android.StandIn;

namespace BribeVia.Example
{
    public static class Program
    {
        public static void Main()
        {
            Device.Launch(typeof(Droid.MainActivity).Assembly);
            Device.Run(Console.In);
        }
    }
}
