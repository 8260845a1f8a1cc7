using System;
using System.Diagnostics;
using System.IO;

namespace AppLib
{
    public static class Utils
    {
        public static byte[] ReadFully(Stream input)
        {
            using (var memory = new MemoryStream())
            {
                input.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Opens the help page of the product in the language (e.g. "En") from the folder beside
        /// the program; false when there is none.
        /// </summary>
        public static bool ShowHelp(string product, string language, string folder)
        {
            var file = Path.Combine(AppContext.BaseDirectory, folder, product + "_" + language + ".html");
            if (!File.Exists(file))
                return false;
            try
            {
                Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
