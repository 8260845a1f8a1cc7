using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using pclibCS;

namespace AppLib
{
    /// <summary>
    /// The Application base of the program: the session (LnMain) exists from the start, and at
    /// start-up the session gets the program's timers and the UI thread's dispatcher and the
    /// application gets the shared style dictionaries.
    /// </summary>
    public class LnApp : Application
    {
        public static LnMain LnMain { get; } = new LnMain();

        public static string AppName
        {
            get { return Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product; }
        }

        public static string AppInfoVersion
        {
            get { return Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion; }
        }

        public int DefaultHostPort
        {
            get { return LnMain.DefaultHostPort; }
            set { LnMain.DefaultHostPort = value; }
        }

        public string RemoteHostSupportedDescription
        {
            get { return LnMain.RemoteHostSupportedDescription; }
            set { LnMain.RemoteHostSupportedDescription = value; }
        }

        public string LocalClientDescription
        {
            get { return LnMain.LocalClientDescription; }
            set { LnMain.LocalClientDescription = value; }
        }

        protected static void SetCultureInfo(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// The timers the session uses; none leaves it without keep-alive.
        /// </summary>
        protected virtual ILnTimerFactory GetTimerFactory()
        {
            return null;
        }

        /// <summary>
        /// The views read the colours from dictionary 0 and the role icon styles from dictionary 4,
        /// and the main window adds its own two after these five; 1 to 3 are empty.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            Resources.MergedDictionaries.Add(SharedStyles("Colors"));
            for (var i = 0; i < 3; i++)
                Resources.MergedDictionaries.Add(new ResourceDictionary());
            Resources.MergedDictionaries.Add(SharedStyles("RoleIcons"));

            LnMain.TimerFactory = GetTimerFactory();
            LnMain.Dispatcher = new WpfDispatcher(Dispatcher);
            base.OnStartup(e);
        }

        private static ResourceDictionary SharedStyles(string name)
        {
            return new ResourceDictionary { Source = new Uri("pack://application:,,,/SharedStyles;component/Styles/" + name + ".xaml", UriKind.Absolute) };
        }

        private class WpfDispatcher : ILnDispatcher
        {
            private readonly Dispatcher _dispatcher;

            public WpfDispatcher(Dispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public void BeginInvoke(object sender, Delegate method, object arg)
            {
                _dispatcher.BeginInvoke(method, arg == null ? new object[0] : new[] { arg });
            }
        }
    }
}
