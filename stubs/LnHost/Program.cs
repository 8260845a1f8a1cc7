// Stand-in for the lift-alarm server, or with --unit <folder> for a central unit with that
// folder's files: starts the host on loopback and serves until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace LnHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var unit = args.Length > 1 && args[0] == "--unit" ? Path.GetFullPath(args[1]) : null;
            var rest = unit == null ? 0 : 2;
            var port = args.Length > rest ? int.Parse(args[rest]) : 7008;
            var host = new Host(Path.Combine(AppContext.BaseDirectory, "data"), port) { UnitFolder = unit };
            host.Start();
            Console.WriteLine("LnHost serves " + (unit ?? "the server") + " on 127.0.0.1:" + host.Port + " (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
