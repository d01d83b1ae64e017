// Starts the stand-in for Microsoft Graph and the Azure AD token endpoint:
// dotnet run --project stubs -- DIRECTORY_FILE [PREFIX, default http://127.0.0.1:5080/]
using System;
using System.Threading;

namespace Briretro.Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:5080/";
            using (new GraphStandIn(prefix, args[0]))
            {
                Console.WriteLine($"Serving Graph and the token endpoint from {args[0]} on {prefix}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
