// Stand-in for the lift-alarm server: starts the host on loopback and serves until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace LnHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 7008;
            var host = new Host(Path.Combine(AppContext.BaseDirectory, "data"), port);
            host.Start();
            Console.WriteLine("LnHost serves on 127.0.0.1:" + host.Port + " (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
