/*
 * Sets up and runs the application. The constructor applies the Telerik theme, registers a
 * database model mapper with LnMain and sets the default host port and the descriptions of the
 * server and this client. OnStartup shows a centered splash screen. It then loads the main window
 * settings from a config file, applies their culture, and builds the main window with its view
 * model, which gets a callback for showing pages. Finally it shows the window and closes the
 * splash. OnExit disposes the view model and the repository.
 */
using AppLib;
using AppLib.Connect;
using NLog;
using pclibCS;
using pclibCS.Database.Model;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ControlPanel
{
    public enum MainWindowState
    {
        Connect,
        Authenticated
    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private MainWindowViewModel   _mainWindowViewModel;
        private MainWindowRepository  _mainWindowRepository;
        private SplashScreen          _scr;
        private ConnectView           _connectView;
        internal const string  ProductDevelName = "ControlPanel";

        public App()
        {
            logger.Info("Constructor of the main App class.");
            // Constructing the manager sets the Telerik theme for the whole application, so the
            // instance itself is not kept.
            var tem = new TelerikThemeManager();

            LnMain.UseDatabase(new ModelMapper());

            DefaultHostPort = 7008;
            RemoteHostSupportedDescription = "SERVER";
            LocalClientDescription = "CONTROL_PANEL";
        }

        protected override void OnStartup(StartupEventArgs e)
        {
          _scr = new SplashScreen(asSplash: true);

         _connectView = new ConnectView();

         // Telerik controls take their localized strings from the shared resource manager, so this
         // has to be set before any window shows them.
         Telerik.Windows.Controls.LocalizationManager.Manager = new Telerik.Windows.Controls.LocalizationManager { ResourceManager = SharedStrings.LocalizationResourceManager.Manager };

         SetPosition(_scr);
         _scr.Show();

         logger.Info("Startup of the main App class.");
         base.OnStartup(e);

         logger.Info("Creation of the MainWindowRepository class");
         var progDir = AppLib.Settings.CommonSettings.ProgramConfigCompanyAndProductAndAppPath;
         // The settings file lives in the program's config folder, and the repository reads the
         // culture and other main window state from it.
         _mainWindowRepository = new MainWindowRepository(Path.Combine(progDir, "mainWindow.config"));

         logger.Info("Setting of the current culture.");
         // The culture comes from the saved settings, so the repository has to exist first, and
         // this runs before the main window is built.
         SetCultureInfo(new CultureInfo(_mainWindowRepository.MainWindow.CultureInfo));

         logger.Info("Creation of the MainWindowView");
         MainWindow = new MainWindowView();

         logger.Info("Creation of the MainWindowViewModel class");
         _mainWindowViewModel = new MainWindowViewModel(
              MainWindow, _mainWindowRepository, LnMain,
              Navigate);

         MainWindow.DataContext = _mainWindowViewModel;

         // After this, relative paths resolve against the config folder and not the folder the
         // program started in.
         Directory.SetCurrentDirectory(progDir);

            logger.Info("Show of the main window.");

            if (Environment.GetCommandLineArgs().Length != 0 && Environment.GetCommandLineArgs().FirstOrDefault(x => x == "/BringTop") != null)
            {
                // Setting Topmost and then clearing it raises the window above the others once
                // without pinning it there.
                MainWindow.Topmost = true;
                MainWindow.Show();
                MainWindow.Topmost = false;
            }
            else
            {
                MainWindow.Show();
            }

            _scr.Close();
        }

        private void SetPosition(Window window)
        {
            // Centers the window on the primary screen, for example a 400-high window on a
            // 1080-high screen gets Top = (1080 - 400) / 2 = 340.
            window.Top = (SystemParameters.PrimaryScreenHeight - window.Height) / 2;
            window.Left = (SystemParameters.PrimaryScreenWidth - window.Width) / 2;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            logger.Info("Disposing of the MainWindowRepository instance.");
            // The view model is disposed before the repository it was given.
            _mainWindowViewModel?.Dispose();
            _mainWindowRepository.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Passed to the view model so it can show a page in the main window's frame1 without
        /// holding the view's type.
        /// </summary>
        private void Navigate(Page page)
        {
            ((MainWindowView)MainWindow).frame1.Navigate(page);
            
        }

        protected override ILnTimerFactory GetTimerFactory()
        {
            return new ControlPanelTimerFactory();        
        }
    }
}
