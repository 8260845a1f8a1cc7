using System;
using System.Diagnostics;

namespace Restarter
{
    /// <summary>
    /// Started by the program when its language changes: waits for the old process (args[0], its
    /// id) to end, then starts the program (args[1]) again.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            try
            {
                Process.GetProcessById(int.Parse(args[0])).WaitForExit();
            }
            catch (ArgumentException)
            {
            }
            Process.Start(new ProcessStartInfo(args[1]) { UseShellExecute = true });
        }
    }
}
