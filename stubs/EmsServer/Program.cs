// Stand-in for the program's back-end server: the console start.
// Usage: mono EmsServer.exe --port N --data DIR
using System;
using System.IO;
using System.Threading;

namespace EmsServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port" && int.TryParse(args[i + 1], out port))
                {
                    continue;
                }
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                    continue;
                }
                Console.Error.WriteLine("Usage: EmsServer.exe --port N --data DIR");
                return 2;
            }

            var stopped = new ManualResetEvent(false);
            using (var server = new EmsServerHost())
            {
                Console.WriteLine("EmsServer (stand-in for the back-end server) listening on " + server.Start(port, Path.GetFullPath(data)) + ", data in " + Path.GetFullPath(data));
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                stopped.WaitOne();
            }
            return 0;
        }
    }
}
