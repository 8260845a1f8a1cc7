/*
 * Code-behind for a page that creates its own view model, binds it as the data context and
 * disposes it along with the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ServerViewModelLib;
using SViewModelLib = ServerViewModelLib;

namespace ServerViewLib.Configuration.ConfigManager
{
    /// <summary>
    /// Interaction logic for ConfigManagerView.xaml
    /// </summary>
    public partial class ConfigManagerView : Page, IDisposable
    {
        private SViewModelLib.ConfigManagerViewModel cmvm;

        public ConfigManagerView()
        {
            InitializeComponent();

            // The field keeps the view model so Dispose can release it.
            this.DataContext = cmvm = new ServerViewModelLib.ConfigManagerViewModel();
        }

        public void Dispose() { if (cmvm != null) cmvm.Dispose(); }
    }
}
