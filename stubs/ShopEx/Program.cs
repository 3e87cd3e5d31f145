// Stand-in for the ShopEx ERP open API, used to run the project here (no real shop is reached).
// Usage: dotnet run --project stubs/ShopEx -- PORT FLAG PRIVATEKEY DATAFILE
using System;
using System.Threading;

namespace ShopExStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: ShopEx PORT FLAG PRIVATEKEY DATAFILE");
                return 2;
            }
            using (var server = new ShopExServer(port, args[1], args[2], args[3]))
            {
                server.Start();
                Console.WriteLine($"listening on http://127.0.0.1:{port}/");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
