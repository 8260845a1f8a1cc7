/*
 * Shows the product version, and serves as both the startup splash and an about-style window. Used
 * as a splash it is 100 units shorter. Its links open the license file in Notepad or the EULA page
 * in the default browser, and any failure is ignored.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using AppLib;

namespace ControlPanel
{
    public partial class SplashScreen
    {
        public SplashScreen(bool asSplash = false)
        {
            InitializeComponent();
            labelVersion.Text   = L8Version.L8Version.Version5;
            labelVersion.ToolTip= LnApp.AppInfoVersion;
            // For example, a window 400 high is shown 300 high as a splash and keeps its full
            // height otherwise.
            Height              = Height - (asSplash?100:0);
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LicenseLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The license file is looked for next to the executing assembly, not in the
                // current directory, which App sets to the config folder.
                var prjRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var pathToFile = Path.Combine(prjRootPath, "license.txt");
                Process.Start("notepad.exe", pathToFile);
            }
            catch
            {
                // ignored
            }
        }

        private void EulaLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute lets the web address open in the default browser instead of
                // being run as a program.
                Process.Start(new ProcessStartInfo("https://www.vendor.example/en_GB/eula") { UseShellExecute = true });
            }
            catch
            {
                // ignored
            }
        }
    }
}
