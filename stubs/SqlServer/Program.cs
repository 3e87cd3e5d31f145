// Stand-in for Microsoft SQL Server, used to run the project here:
//   dotnet run --project stubs/SqlServer -- PORT DATABASE_FILE
// serves the U8 database (a SQLite file, made from u8.sql and db/schema.sql when new) on 127.0.0.1:PORT until killed.
namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SqlServer PORT DATABASE_FILE");
                return 2;
            }
            using var server = new TdsServer(port, args[1]);
            server.Start();
            Console.WriteLine($"listening on 127.0.0.1:{port}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            return 0;
        }
    }
}
