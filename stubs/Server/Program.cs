// Entry of the stand-in for the app's web service.
namespace BribeVia.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerApp.Create(args).Run();
        }
    }
}
