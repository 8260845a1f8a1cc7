/*
 * Runs the main window of the control panel. It switches the window between a connect page and a
 * main menu page through the onNavigate callback, driven by connection events that LnMain raises.
 * Once a connection reaches Ready, it downloads a version file and compares it with
 * L8Version.Version5. If they match, it sets up the shared EntityManagerProxy.Manager, the license
 * and the logged user; if not, it logs out again. On disconnect it resets that shared model and
 * writes the positions of floating call windows to layout.xml. It also runs the language switch
 * with a restart, database save and undo, and a timer that warns when license slots are overdrawn.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;

using AppLib;
using AppLib.Connect;
using AppLib.ModalDialogs;
using AppLib.Settings;
using CentralViewModelLib;
using L8Version;
using NLog;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using serverModelLib;
using ServerViewLib;
using ServerViewLib.Surveillance.Intercoms;
using ServerViewModelLib;

namespace ControlPanel
{
    /// <summary>
    /// Holds the state of one main window; the constructor wires it to the window's Closing event
    /// and to the events of the given LnMain.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// These three files are opened with the shell by the Users, Lifts and General commands
        /// from the directory of the calling assembly; the lifts command opens the intercoms file.
        /// </summary>
        private const string _USERS_CSV = "users.csv";
        private const string _LIFTS_CSV = "intercoms.csv";
        private const string _GENERAL_XLS = "general.xls";
        /// <summary>
        /// Written by SaveLayout and read by LoadLayout in
        /// CommonSettings.ProgramConfigCompanyAndProductAndAppPath.
        /// </summary>
        private const string _layoutXmlFileName = "layout.xml";

        private readonly static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private readonly MainWindowRepository _repository;
        private readonly Window _window;
        private readonly ConnectView _connectView;
        private readonly Action<Page> _OnNavigate;
        private readonly MainMenuView _mainMenuView;
        private LoggedUser _loggedUser;
        /// <summary>
        /// Set only after a version check passes in the Ready branch of
        /// _lnMain_ConnectingCompleted, and cleared by ClearLicense whenever the connect page is
        /// shown.
        /// </summary>
        private License _license;
        private MainWindowState _state;
        /// <summary>
        /// Becomes true once a language change has started Restarter.exe, so that _window_Closing
        /// closes without asking about logout.
        /// </summary>
        private bool _langChanged;
        /// <summary>
        /// Non-null only while the free license count is negative; LicenseStateNotify creates it
        /// and disposes it.
        /// </summary>
        private Timer _licenseWarningTimer;
        /// <summary>
        /// The warning dialog that is open right now, if any, so that a newer warning can close it
        /// first.
        /// </summary>
        private ErrorWindow _licenseDialog;
        private ConnectViewModel _connectViewModel;
        private readonly LnMain _lnMain;
        private RelayCommand _CzechCmd;
        private RelayCommand _EnglishCmd;
        private RelayCommand _DeutschCmd;
        private RelayCommand _SpanishCmd;
        private RelayCommand _FrenchCmd;
        private RelayCommand _ItalianCmd;
        private RelayCommand _RussianCmd;
        private RelayCommand _HelpCmd;
        private RelayCommand _AboutCmd;
        private RelayCommand _generalCmd;
        private RelayCommand _usersCmd;
        private RelayCommand _liftsCmd;
        private bool _isBusy;
        private string _BusyString;
        private RelayCommand _ConnectCmd;
        private RelayCommand _DisconnectCmd;
        private RelayCommand _ExitCmd;
        private RelayCommand _SaveDbCmd;
        private RelayCommand _UndoAllCmd;


        public string FwVersion { get; set; }
        public LnMain LnMain { get { return _lnMain; } }
        /// <summary>
        /// Fills the resource format with the user name from the current login context.
        /// </summary>
        public string CurrentUser { get { return String.Format(SharedStrings.Resources.CurrentUser, _lnMain.LoginContext.Username); } }
        public string CurrentCulture { get { return _repository.MainWindow.CultureInfo; } }

        public RelayCommand CzechCmd { get { return _CzechCmd; } }
        public RelayCommand EnglishCmd { get { return _EnglishCmd; } }
        public RelayCommand DeutschCmd { get { return _DeutschCmd; } }
        public RelayCommand SpanishCmd { get { return _SpanishCmd; } }
        public RelayCommand FrenchCmd { get { return _FrenchCmd; } }
        public RelayCommand ItalianCmd { get { return _ItalianCmd; } }
        public RelayCommand RussianCmd { get { return _RussianCmd; } }
        public RelayCommand HelpCmd { get { return _HelpCmd; } }
        public RelayCommand AboutCmd { get { return _AboutCmd; } }
        public RelayCommand GeneralCmd { get { return _generalCmd; } }
        public RelayCommand UsersCmd { get { return _usersCmd; } }
        public RelayCommand LiftsCmd { get { return _liftsCmd; } }
        public bool IsBusy { get { return _isBusy; } private set { _isBusy = value; OnPropertyChanged("IsBusy"); } }
        public string BusyString { get { return _BusyString; } private set { _BusyString = value; OnPropertyChanged("BusyString"); } }

        public string Header { get { return SharedStrings.Resources.AppNameControlPanel; } }
        public string LicenseInfo { get {
                // License figures are shown only to admins; for everyone else the property is
                // null.
                if (LoggedUser.User != null && LoggedUser.User.IsAdmin)
                    return string.Format(SharedStrings.Resources.Server_MainWindowViewModel_License, License.Users, License.UsersUsed, License.Intercoms, License.IntercomsUsed);
                return null;
            } }
        public string LicenseTypeText
        {
            get
            {
                // An empty text is returned before a connection has passed the version check,
                // because _license is still null then.
                if (_license == null)
                    return string.Empty;
                var type = _license.IsGroupTypeLicense ? SharedStrings.Resources.Server_ConfigManagerView_LicenseTypeGroup : SharedStrings.Resources.Server_ConfigManagerView_LicenseTypeCommon;
                return $"{SharedStrings.Resources.Server_ConfigManagerView_LicenseType}:{type}";
            }
        }
        /// <summary>
        /// The smaller of the free intercom and free user slots, and negative once either is
        /// overdrawn. Example: 10 intercoms with 12 used gives -2 and 5 users with 3 used gives 2,
        /// so the result is -2, and LicenseStateNotify starts the warning timer.
        /// </summary>
        public int MinFreeLicenseCount { get { return Math.Min(License.Intercoms - License.IntercomsUsed, License.Users - License.UsersUsed); } }

        public RelayCommand ConnectCmd { get { return _ConnectCmd; } }
        public RelayCommand DisconnectCmd { get { return _DisconnectCmd; } }
        public RelayCommand ExitCmd { get { return _ExitCmd; } }
        public RelayCommand SaveDbCmd { get { return _SaveDbCmd; } }
        public RelayCommand UndoAllCmd { get { return _UndoAllCmd; } }

        /// <summary>
        /// Builds the connect view and the main menu and subscribes to LnMain, then shows the
        /// connect page.
        /// </summary>
        public MainWindowViewModel(Window window, MainWindowRepository repository, LnMain lnMain, Action<Page> onNavigate)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            if (onNavigate == null)
            {
                throw new ArgumentNullException("onNavigate");
            }

            _lnMain = lnMain;
            // Hands the same LnMain to the static busy window, and routes user notifications to
            // the application's notification sink.
            IsBusyWindow.LnMain = lnMain;
            UserNotifier.Notify = Notifications.UserNotification;
            _window = window;
            _window.Closing += _window_Closing;
            _repository = repository;
            _OnNavigate = onNavigate;
            // These four handlers drive every page switch: start and completion of connecting, and
            // the two ways a session ends.
            _lnMain.ConnectingCompleted += _lnMain_ConnectingCompleted;
            _lnMain.DisconnectedByHost += _lnMain_DisconnectedByHost;
            _lnMain.DisconnectedByUser += _lnMain_DisconnectedByUser;
            _lnMain.ConnectingStarted += _lnMain_ConnectingStarted;

            _connectView = new ConnectView { Type = ConnectView.ViewType.TCP };

            // Must run before the menu view model is built, because the save, undo and disconnect
            // commands passed to it are null until SetCommands creates them.
            SetCommands();

            _mainMenuView = new MainMenuView();
            var mainMenuModel = new MainMenuViewModel(_lnMain, SaveDbCmd, UndoAllCmd, DisconnectCmd, _window);
            // The menu raises these handlers to detach pages into their own windows and to save or
            // restore their layout.
            mainMenuModel.OpenNewWindowHandler += OpenNewWindow;
            mainMenuModel.SaveLayoutHandler += SaveLayout;
            mainMenuModel.LoadLayoutHandler += LoadLayout;
            _mainMenuView.DataContext = mainMenuModel;
            _loggedUser = new LoggedUser();

            // Starting in the Connect state loads the saved connection settings into the connect
            // page and leaves no license attached.
            SetState(MainWindowState.Connect);

            lnMain.SetKeepAliveSendingPeriod(10000);
            lnMain.SetKeepAliveTimeout(1800000);

            // LnMain busy changes drive the static busy overlay, and its busy text goes to
            // BusyString.
            _lnMain.IsBusyChanged += _lnMain_IsBusyChanged;
            _lnMain.BusyStringChanged += _lnMain_BusyStringChanged;
            _langChanged = false;
        }

        /// <summary>
        /// Connection settings and the layout are written before the question is asked, so they are
        /// saved even when the close is then cancelled. SaveLayout writes nothing once the session
        /// is closed. Answering no to the logout question cancels the close.
        /// </summary>
        private void _window_Closing(object sender, CancelEventArgs e)
        {
            _repository.ConnectTcpRepository.SaveToFile();
            SaveLayout();
            if (!_langChanged && _lnMain.IsConnected)
            {
                if (!new ConfirmWindow().ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.CloseApp, SharedStrings.Resources.CloseAppQuestion, SharedStrings.Resources.LogoutAlert).Value)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Closes all owned windows first, so that loading twice does not duplicate them. Each
        /// stored item is recreated as a PinView of the stored type, at the stored position and
        /// size. If the file is missing, nothing is opened.
        /// </summary>
        private void LoadLayout()
        {
            ClearOwnedWindows();
            try
            {
                var fileName = $"{CommonSettings.ProgramConfigCompanyAndProductAndAppPath}\\{_layoutXmlFileName}";
                if (File.Exists(fileName))
                {
                    using (var fileStream = File.OpenRead(fileName))
                    {
                        var ser = new XmlSerializer(typeof(Layout));
                        var layout = (Layout)ser.Deserialize(fileStream);
                        foreach (var lw in layout.Windows)
                        {
                            // The type is found by the assembly-qualified name that SaveLayout
                            // stored. An unknown name yields null, and creating an instance then
                            // throws, which the catch below takes, ending the loop with the
                            // windows opened so far still open.
                            var type = Type.GetType(lw.WindowType);
                            // Windows the current user has no right to open are skipped; being an
                            // admin grants them all.
                            if ((type == typeof(UsersView) && !(LoggedUser.User.IsAdmin || LoggedUser.User.Rights.UserManagement))
                                || (type == typeof(RolesView) && !(LoggedUser.User.IsAdmin || LoggedUser.User.Rights.RoleManagement))
                                || (type == typeof(ServerViewLib.Configuration.CallServer.CallServerView) && !(LoggedUser.User.IsAdmin || LoggedUser.User.Rights.CheckingCallsSettings))
                                || (type == typeof(AlarmCallView) && !(LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsAlarmCalls))
                                || (type == typeof(CheckingCallView) && !(LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsCheckingCalls))
                                || (type == typeof(ErrorCallsView) && !(LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsErrorCalls)))
                                continue;
                            // The stored header key is both translated into the title and kept in
                            // Tag, so that SaveLayout can write it back.
                            var w = new PinView()
                            {
                                Content = (Page)Activator.CreateInstance(type),
                                Owner = _window,
                                Top = lw.PositionTop,
                                Left = lw.PositionLeft,
                                Height = lw.Size.Height,
                                Width = lw.Size.Width,
                                Title = SharedStrings.LocalizationResourceManager.Manager.GetString(lw.HeaderKey),
                                Tag = lw.HeaderKey,
                                Background = _window.Background
                            };
                            w.Show();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void SaveLayout()
        {
            // Writes nothing while disconnected, so the last layout saved during a session stays
            // on disk.
            if (!_lnMain.IsConnected)
                return;
            var layout = new Layout();
            foreach (Window owned in _window.OwnedWindows)
            {
                // Only alarm, checking and outgoing call windows are recorded; any other owned
                // window is left out of the layout.
                if (owned.Content is AlarmCallView || owned.Content is CheckingCallView || owned.Content is OutgoingCallView)
                    layout.Windows.Add(new LayoutItem()
                    {
                        HeaderKey = owned.Tag.ToString(),
                        WindowType = owned.Content.GetType().AssemblyQualifiedName,
                        Size = owned.RenderSize,
                        PositionTop = owned.Top,
                        PositionLeft = owned.Left
                    });
            }
            try
            {
                // File.Create replaces an existing layout file completely with the new list.
                using (var stream = File.Create($"{CommonSettings.ProgramConfigCompanyAndProductAndAppPath}\\{_layoutXmlFileName}"))
                {
                    var ser = new XmlSerializer(typeof(Layout));
                    ser.Serialize(stream, layout);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Moves the menu item's current page into a floating window owned by the main window, and
        /// gives the menu item a new page in its place. The menu then goes on showing a view while
        /// the moved one floats.
        /// </summary>
        private void OpenNewWindow(NewMenuItem menuItem)
        {
            // Intercom surveillance pages go into LiftsPinView's frame, and its button panel
            // shares the page's data context. The menu item meanwhile shows a LiftsNoView.
            if (menuItem.Page is IntercomsSurveillance)
            {
                var w = new ServerViewLib.Configuration.Lifts.LiftsPinView();
                w.frame1.Content = menuItem.Page;
                w.ButtonPanel.DataContext = menuItem.Page.DataContext;
                menuItem.Page = (Page)Activator.CreateInstance(typeof(ServerViewLib.Configuration.Lifts.LiftsNoView));

                w.Owner = _window;
                w.Title = menuItem.Header;
                w.Tag = menuItem.HeaderKey;
                w.Background = _window.Background;
                // Invoking at Loaded priority shows the window only after queued work of higher
                // priority, such as data binding and rendering, has run.
                Dispatcher.CurrentDispatcher.Invoke(() => w.Show(), DispatcherPriority.Loaded);
                // On close the page goes back to the menu item, and the frame is emptied so that
                // the page has no other parent when it is shown again.
                w.Closed += (object x, EventArgs y) =>
                {
                    menuItem.Page = w.frame1.Content as Page;
                    w.frame1.Content = null;
                };
            }
            else
            {
                var w = new PinView();
                Page tempPage = menuItem.Page;

                w.Content = menuItem.Page;
                // For other pages, a new instance of the item's ViewType replaces the detached
                // one.
                menuItem.Page = (Page)Activator.CreateInstance(menuItem.ViewType);

                if (menuItem.Page is AlarmCallView)
                {
                    // The menu entry for loading archived calls is rebuilt, so that it drives the
                    // new page's view model and not the one that just moved out.
                    menuItem.ContextMenuItems.Clear();
                    menuItem.ContextMenuItems.Add(new ContextMenuItem()
                    {
                        Command = ((AlarmCallViewModel)menuItem.Page.DataContext).LoadArchivedCallsCmd,
                        Content = SharedStrings.Resources.MainMenu_LoadCallsFromArchive,
                        StringIcon = "\uE118"
                    });

                    // The check reads the detached page's model (tempPage) and the load runs on
                    // the new page's model, so the new page follows the archive state of the page
                    // that moved out.
                    if (!((AlarmCallViewModel)tempPage.DataContext).CanLoadArchivedCalls())
                        ((AlarmCallViewModel)menuItem.Page.DataContext).LoadArchivedCalls(false);
                }
                else if (menuItem.Page is CheckingCallView)
                {
                    menuItem.ContextMenuItems.Clear();
                    menuItem.ContextMenuItems.Add(new ContextMenuItem()
                    {
                        Command = ((CheckingCallViewModel)menuItem.Page.DataContext).LoadArchivedCallsCmd,
                        Content = SharedStrings.Resources.MainMenu_LoadCallsFromArchive,
                        StringIcon = "\uE118"
                    });

                    if (!((CheckingCallViewModel)tempPage.DataContext).CanLoadArchivedCalls())
                        ((CheckingCallViewModel)menuItem.Page.DataContext).LoadArchivedCalls(false);
                }

                w.Owner = _window;
                w.Title = menuItem.Header;
                w.Tag = menuItem.HeaderKey;
                w.Background = _window.Background;

                Dispatcher.CurrentDispatcher.Invoke(() => w.Show(), DispatcherPriority.Loaded);
            }
        }


        /// <summary>
        /// Raises a property change through the BusyString setter for binding.
        /// </summary>
        private void _lnMain_BusyStringChanged(string busyString)
        {
            BusyString = busyString;
        }

        /// <summary>
        /// Forwards to the static busy overlay and not to this class's IsBusy property.
        /// </summary>
        private void _lnMain_IsBusyChanged(bool value)
        {
            IsBusyWindow.IsBusy = value;
        }

        /// <summary>
        /// Undoes the mapper subscriptions made in the Ready branch (removing one that was never
        /// added does nothing) and resets the shared model. It then returns to the connect page.
        /// </summary>
        private void _lnMain_DisconnectedByHost()
        {
            logger.Error("Disconnected by the host");

            LnMain.Mapper.BusyChanged -= this.Mapper_BusyChanged;
            LnMain.Mapper.ProgressChanged -= this.Mapper_ProgressChanged;

            if (EntityManagerProxy.Manager != null)
                EntityManagerProxy.Manager.Reset();

            SaveLayout();
            SetState(MainWindowState.Connect);
        }

        /// <summary>
        /// Unlike the host case, this does not switch pages, because CheckIfDisconnect calls
        /// SetState(Connect) itself after disposing.
        /// </summary>
        private void _lnMain_DisconnectedByUser()
        {
            LnMain.Mapper.BusyChanged -= this.Mapper_BusyChanged;
            LnMain.Mapper.ProgressChanged -= this.Mapper_ProgressChanged;

            if (EntityManagerProxy.Manager != null)
                EntityManagerProxy.Manager.Reset();

            SaveLayout();
        }

        /// <summary>
        /// Cleared so that the next warning does not try to close a dialog that is already gone.
        /// </summary>
        private void Window_LicenseWarningDialogClosed(object sender, EventArgs e)
        {
            _licenseDialog = null;
        }

        /// <summary>
        /// Handles the result of each connection attempt. The interrupt button, shown while
        /// connecting, is hidden first.
        /// </summary>
        void _lnMain_ConnectingCompleted(LnMain.MainState state, string errorString)
        {
            IsBusyWindow.IsInterruptButtonVisible = false;

            if (state == LnMain.MainState.Disconnected)
            {
                // No error is shown when the attempt ended because it was interrupted.
                if (!LnMain.ConnectionWasInterrupted)
                {
                    logger.Error("Not connected to the device");
                    var errorWindow = new ErrorWindow();
                    errorWindow.ShowDialog(_window, LnApp.AppName,
                                       string.Format(SharedStrings.Resources.ConnectingToError, LnApp.LnMain.FormatHostString()),
                                       SharedStrings.Resources.ConnectingToSuggestion.Replace("\\n", "\n"));
                    if (_window != null)
                        _window.Focus();
                }
            }
            else if (state == LnMain.MainState.Authenticated)
            {
                logger.Error(string.Format("Not authenticated to the device, reason '{0}'", errorString));
                ErrorWindow errorWindow = new ErrorWindow();
                if (errorString == SharedStrings.Resources.AuthorizationHostError)
                {
                    errorWindow.ShowDialog(_window, LnApp.AppName, SharedStrings.Resources.AuthorizationError, SharedStrings.Resources.AuthorizationHostError);
                }
                else if (errorString == "license")
                {
                    errorWindow.ShowDialog(_window, LnApp.AppName, SharedStrings.Resources.AuthorizationLicError, SharedStrings.Resources.AuthorizationLicSuggestion);
                }
                else
                {
                    errorWindow.ShowDialog(_window, LnApp.AppName, SharedStrings.Resources.AuthorizationError, SharedStrings.Resources.AuthorizationSuggestion);
                }
                if (_window != null)
                {
                    _window.Focus();
                }
            }
            else if (state == LnMain.MainState.Ready)
            {
                logger.Info("Authenticated to the device.");
                SetState(MainWindowState.Authenticated);
                IsBusyWindow.IsBusy = false;

                // The remote version file is received into a temporary file, and the callback runs
                // once the transfer has finished or failed.
                var tmp = Path.GetTempFileName();
                var sequence = new Sequence(true, (a) =>
                {
                    // function called when everything is received or error occured
                    var remoteVersion = SharedStrings.Resources.Unknown;

                    if (a.Success)
                    {
                        var lines = File.ReadAllLines(tmp);
                        if (lines.Length != 0)
                            remoteVersion = lines[0];

                        // The first line must equal L8Version.Version5 unless the check is turned
                        // off. Any other text leads to the forced logout below.
                        if (LnMain.DisableVersionCheck || remoteVersion == L8Version.L8Version.Version5)
                        {
                            DpProtocol.GetInstance().DbVersionMatched();
                            // everything is OK
                            if (EntityManagerProxy.Manager == null)
                                EntityManagerProxy.Manager = new ServerModel(LnApp.LnMain.Mapper);
                            EntityManagerProxy.Manager.Init();

                            LnMain.Mapper.BusyChanged += this.Mapper_BusyChanged;
                            LnMain.Mapper.ProgressChanged += this.Mapper_ProgressChanged;

                            _license = License.Instance;
                            _license.LicenseChanged += LicenseChangedAction;
                            _loggedUser.Init(LnApp.LnMain.LoginContext);
                            // These static events are unsubscribed in ClearMainMenuComponents each
                            // time the connect page returns, so each session adds them exactly
                            // once.
                            LoggedUser.LogoutUser += LoggedUser_LogoutUser;
                            LoggedUser.UserIsReady += LoggedUser_UserIsReady;
                            OnPropertyChanged("CurrentUser");
                            File.Delete(tmp);
                            return;
                        }

                        File.Delete(tmp);
                    }

                    // We are here in the case of error
                    _lnMain.ForcedLogout = true;
                    CheckIfDisconnect(true);

                    ErrorWindow errorWindow = new ErrorWindow();
                    errorWindow.ShowDialog(_window, SharedStrings.Resources.AppNameControlPanel, SharedStrings.Resources.IncompatibleOpponentVersion, String.Format(SharedStrings.Resources.IncompatibleOpponentVersionSuggestion, remoteVersion, L8Version.L8Version.Version5));

                    Application.Current.MainWindow.Activate();
                });

                sequence.Add(new RecvFile("act_version.ver", tmp));
                sequence.Start();
            }
            else if (state == LnMain.MainState.ProtocolVersionNotMatch)
            {
                var errorWindow = new ErrorWindow();
                errorWindow.ShowDialog(_window, LnApp.AppName, SharedStrings.Resources.ProtocolVersionError, SharedStrings.Resources.ProtocolVersionErrorSugg);
                if (_window != null)
                    _window.Focus();
            }
        }

        /// <summary>
        /// Shows the interrupt button; _lnMain_ConnectingCompleted hides it again.
        /// </summary>
        void _lnMain_ConnectingStarted()
        {
            IsBusyWindow.IsInterruptButtonVisible = true;
        }

        /// <summary>
        /// Refreshes the license bindings once the user is loaded, and starts or stops the warning
        /// timer from the current free count.
        /// </summary>
        void LoggedUser_UserIsReady()
        {
            OnPropertyChanged("LicenseInfo");
            OnPropertyChanged("LicenseTypeText");
            OnPropertyChanged("MinFreeLicenseCount");

            LicenseStateNotify(MinFreeLicenseCount);
        }

        /// <summary>
        /// Same refresh as when the user becomes ready, run whenever the license reports a change.
        /// </summary>
        void LicenseChangedAction()
        {
            OnPropertyChanged("LicenseInfo");
            OnPropertyChanged("LicenseTypeText");
            OnPropertyChanged("MinFreeLicenseCount");

            LicenseStateNotify(MinFreeLicenseCount);
        }

        void Mapper_ProgressChanged(int progress)
        {
        }

        /// <summary>
        /// The mapper's busy state drives the same static overlay as LnMain's.
        /// </summary>
        void Mapper_BusyChanged(bool isBusy)
        {
            IsBusyWindow.IsBusy = isBusy;
        }

        /// <summary>
        /// Routes a logout request through the normal disconnect path, which asks first unless
        /// ForcedLogout is set.
        /// </summary>
        void LoggedUser_LogoutUser()
        {
            if (CanDisconnect())
                CheckIfDisconnect(true);
        }

        /// <summary>
        /// Creates every command exactly once; the connect and disconnect commands are enabled
        /// according to LnMain's connection state.
        /// </summary>
        private void SetCommands()
        {
            _ConnectCmd = new RelayCommand(param =>
            {
                // Only shows the connect page; it is enabled while LnMain is neither connected nor
                // connecting.
                SetState(MainWindowState.Connect);

            }, param => CanConnect(), "Connect");

            // A bool parameter chooses whether to ask for confirmation; any other parameter, null
            // included, asks.
            _DisconnectCmd = new RelayCommand(param => CheckIfDisconnect(param is bool ? (bool)param : true), param => CanDisconnect(), "Disconnect");
            _ExitCmd = new RelayCommand(param => { CheckIfExit(); }, "Exit");
            _SaveDbCmd = new RelayCommand(param => { SaveDb(); }, param => CanSaveDb(), "SaveDb");
            _UndoAllCmd = new RelayCommand(param => { UndoAll(); }, param => CanUndoAll(), "UndoAllDb");

            // Each language command passes a culture name to SetLang, which compares it with the
            // stored one.
            _CzechCmd = new RelayCommand((param) =>
            {
                SetLang("cs-CZ");

            }, "LangCz");

            _DeutschCmd = new RelayCommand((param) =>
            {
                SetLang("de-DE");

            }, "LangDe");

            _EnglishCmd = new RelayCommand((param) =>
            {
                SetLang("en-US");

            }, "LangEn");

            _FrenchCmd = new RelayCommand((param) =>
            {
                SetLang("fr-FR");

            }, "LangFr");

            _ItalianCmd = new RelayCommand((param) =>
            {
                SetLang("it-IT");

            }, "LangIt");

            _SpanishCmd = new RelayCommand((param) =>
            {
                SetLang("es-ES");

            }, "LangEs");

            _RussianCmd = new RelayCommand((param) =>
            {
                SetLang("ru-RU");

            }, "LangRu");

            _AboutCmd = new RelayCommand((param) =>
            {
                ShowAbout();

            }, "About");

            _HelpCmd = new RelayCommand((param) =>
            {
                ShowHelp();

            }, "Help");

            // Opens the file with the shell, so the program associated with the file opens it;
            // when that fails, nothing is shown.
            _usersCmd = new RelayCommand((param) =>
            {
                var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), _USERS_CSV);
                try
                {
                    System.Diagnostics.Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                catch { }

            }, "Users");

            _liftsCmd = new RelayCommand((param) =>
            {
                var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), _LIFTS_CSV);
                try
                {
                    System.Diagnostics.Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                catch { }

            }, "Lifts");

            _generalCmd = new RelayCommand((param) =>
            {
                var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), _GENERAL_XLS);
                try
                {
                    System.Diagnostics.Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                catch { }
            }, "General");
        }

        /// <summary>
        /// Shows the splash screen as a modal About box centred on the main window, with its close
        /// button and its EULA and license links made visible.
        /// </summary>
        private void ShowAbout()
        {
           
            SplashScreen splash = new SplashScreen(false);
            splash.WindowStyle = WindowStyle.SingleBorderWindow;
            splash.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            splash.CloseButton.Visibility = Visibility.Visible;
            splash.eulaLink.Visibility = Visibility.Visible;
            splash.licenseLink.Visibility = Visibility.Visible;
            splash.Owner = _window;
            splash.ShowDialog();
        }

        /// <summary>
        /// Returns at once for null or for the culture already stored; for example, choosing
        /// "de-DE" while "de-DE" is stored shows no dialog. Otherwise the culture is stored before
        /// asking, so a declined restart still keeps the new choice.
        /// </summary>
        private void SetLang(object val)
        {
            if (val == null || _repository.MainWindow.CultureInfo == val.ToString()) 
                return;

            _repository.MainWindow.CultureInfo = val.ToString();
            OnPropertyChanged("CurrentCulture");

            var result =
            new ConfirmWindow()
            .ShowDialog(
                        _window,
                        SharedStrings.Resources.AppNameControlPanel,
                        SharedStrings.Resources.LanguageChangeTitle,
                        SharedStrings.Resources.LanguageChangeMessage + "\n" + SharedStrings.Resources.LanguageChangeSolution
                        );

            if (result.Value)
            {
                try
                {
                    // Restarter.exe is started with this process's id and the quoted path of the
                    // executable before the window closes. If starting it throws, neither flag
                    // below is set and the window stays open.
                    Process.Start(new ProcessStartInfo(
                        Path.GetDirectoryName(Application.ResourceAssembly.Location) + "\\Restarter.exe",
                        Process.GetCurrentProcess().Id + " \"" + Environment.ProcessPath + "\"")
                    { UseShellExecute = false, CreateNoWindow = true });
                    // ForcedLogout skips the logout question and _langChanged skips the close
                    // question, so the window closes without prompts.
                    _lnMain.ForcedLogout = true;
                    _langChanged = true;

                    // With no session, or no unsaved database changes, the window closes at once.
                    if (!_lnMain.IsConnected || !_lnMain.DbIsDirty())
                    {
                        _window.Close();
                        return;
                    }

                    // Unsaved changes are offered for saving only when all of them are valid, and
                    // then the window closes after the save completes. Otherwise the window closes
                    // without saving.
                    if (_lnMain.DbAreAllChangesOk())
                    {
                        var w = new AppLib.ModalDialogs.ConfirmWindow();
                        var res = w.ShowDialog(Application.Current.MainWindow, AppLib.LnApp.AppName, SharedStrings.Resources.SaveDataConfirmation, SharedStrings.Resources.SaveDataConfirmationSugg);
                        if (res == true)
                        {
                            SaveDb(() => _window.Close());
                        }
                        else
                        {
                            _window.Close();
                        }
                    }
                    else
                    {
                        _window.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The new language is stored, so it still applies after a restart by hand.
                    new ErrorWindow().ShowDialog(_window, SharedStrings.Resources.AppNameControlPanel, ex.Message, SharedStrings.Resources.LanguageChangeMessage);
                }
            }
        }
        /// <summary>
        /// Uses the first two letters of the stored culture, title-cased with en-US rules; for
        /// example, "de-DE" becomes "De". If Utils.ShowHelp returns false, an error with no
        /// suggestion is shown.
        /// </summary>
        private void ShowHelp()
        {
            var lang = new CultureInfo("en-US", false).TextInfo.ToTitleCase(_repository.MainWindow.CultureInfo.Substring(0, 2));

            if (!Utils.ShowHelp("ControlPanel", lang, "help"))
            {
                var w = new ErrorWindow();
                w.ShowDialog(_window, SharedStrings.Resources.AppNameControlPanel, SharedStrings.Resources.Android_Configuration_NoHelp, "");
            }
        }

        private bool CanConnect()
        {
            return !_lnMain.IsConnected && !_lnMain.IsConnecting;
        }

        private bool CanDisconnect()
        {
            return _lnMain.IsConnected;
        }

        /// <summary>
        /// Asks about logout while connected; Close then raises _window_Closing, which asks its own
        /// question if the session is still open.
        /// </summary>
        private void CheckIfExit()
        {
            CheckIfDisconnect(true);
            _window.Close();
        }

        /// <summary>
        /// Does nothing when not connected. A set ForcedLogout skips the question once and is then
        /// cleared; declining the question keeps the session. Without confirmation, ForcedLogout is
        /// left as it is.
        /// </summary>
        private void CheckIfDisconnect(bool showConfirmationDialog)
        {
            if (!_lnMain.IsConnected)
                return;

            if (showConfirmationDialog)
            {
                if (!_lnMain.ForcedLogout)
                {
                    if (!new ConfirmWindow().ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.Logout, SharedStrings.Resources.LogoutQuestion, SharedStrings.Resources.LogoutAlert).Value)
                        return;
                }

                _lnMain.ForcedLogout = false;
            }

            // Dispose is followed by SetState(Connect), which shows the connect page and clears
            // the license.
            Dispose();
            SetState(MainWindowState.Connect);
        }

        /// <summary>
        /// Returns while the busy overlay is up, so a save cannot start twice. The overlay is
        /// cleared in the completion callback whether or not the save succeeded. done runs after
        /// that, which SetLang uses to close the window once saving has finished.
        /// </summary>
        public void SaveDb(Action done)
        {
            if (IsBusyWindow.IsBusy)
                return;

            IsBusyWindow.IsBusy = true;
            BusyString = SharedStrings.Resources.SavingDb;
            _lnMain.DbSave((success) =>
            {
                IsBusyWindow.IsBusy = false;
                // Makes WPF query CanExecute again, so buttons for save and undo reflect the new
                // database state.
                CommandManager.InvalidateRequerySuggested();
                if (done != null) done();
            });
        }

        public void SaveDb()
        {
            SaveDb(null);
        }

        private bool CanSaveDb()
        {
            return _lnMain.IsConnected && _lnMain.DbCanSave();
        }

        private void UndoAll()
        {
            if (new ConfirmWindow().ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.UndoAll, SharedStrings.Resources.UndoAllConfirm, null).Value)
            {
                // The local model is undone first, and the database undo runs only if LnMain still
                // reports changes to undo.
                EntityManagerProxy.Manager.UndoAll();

                if (_lnMain.DbCanUndoAll())
                {
                    IsBusyWindow.IsBusy = true;
                    BusyString = SharedStrings.Resources.UndoAllProgress;
                    _lnMain.DbUndoAll(() =>
                    {
                        IsBusyWindow.IsBusy = false;
                        CommandManager.InvalidateRequerySuggested();
                    });
                }
            }
        }

        private bool CanUndoAll()
        {
            // Enabled when either side has something to undo; a missing shared model counts as
            // nothing to undo.
            return _lnMain.DbCanUndoAll() || EntityManagerProxy.Manager?.CanUndoAll() == true;
        }

        private void SetState(MainWindowState state)
        {
            // The stored state is not read elsewhere in this class; the switch below does all the
            // work.
            _state = state;
            switch (state)
            {
                // The Connect state tears down the session's menu, user, windows and license. Any
                // other state detaches the connect page, shows the main menu and clears the static
                // storages.
                case MainWindowState.Connect:
                    ClearMainMenuComponents();
                    SetConnectView();
                    _OnNavigate(_connectView);
                    ClearLicense();
                    break;
                default:
                    UnsetConnectView();
                    _OnNavigate(_mainMenuView);
                    ResetStorages();
                    break;
            }
        }

        /// <summary>
        /// Stops the warning timer, then unsubscribes and disposes the license. It can be called
        /// repeatedly, because the license is nulled after disposal.
        /// </summary>
        private void ClearLicense()
        {
            DisposeLicenseStateNotify();
            if (_license != null)
            {
                _license.LicenseChanged -= LicenseChangedAction;
                _license.Dispose();
                _license = null;
            }
        }

        /// <summary>
        /// Nulled each time the main menu is entered, so plans and firmware are loaded again in the
        /// new session.
        /// </summary>
        private void ResetStorages()
        {
            Storages.PlansStorage = null;
            Storages.FirmwareStorage = null;
        }

        /// <summary>
        /// Undoes what a session set up: the menu contents, the logged user, owned windows and the
        /// static user event subscriptions.
        /// </summary>
        private void ClearMainMenuComponents()
        {
            (_mainMenuView.DataContext as MainMenuViewModel).ClearMainMenu();
            _loggedUser.ClearUser();
            ClearOwnedWindows();
            LoggedUser.LogoutUser -= LoggedUser_LogoutUser;
            LoggedUser.UserIsReady -= LoggedUser_UserIsReady;
        }

        private void ClearOwnedWindows()
        {
            foreach (Window w in _window.OwnedWindows)
                w.Close();
        }

        /// <summary>
        /// The view model is created once and then reused. Its events and the password relays are
        /// attached again each time, because UnsetConnectView detaches them, so each handler is
        /// registered once per visit.
        /// </summary>
        private void SetConnectView()
        {
            if (_connectViewModel == null)
            {
                _connectViewModel = new ConnectViewModel(_window, _lnMain, _repository.ConnectRepository, _repository.ConnectTcpRepository, null, null);
                _connectViewModel.HeaderString = SharedStrings.Resources.ConnectToServer;
            }

            _connectViewModel.SetEvents();
            SetConnectEvents(_connectView);
            // Saved connection settings are reloaded each time the connect page is shown, after
            // UnsetConnectView has saved them.
            _repository.ConnectTcpRepository.LoadFromFile();
            _repository.ConnectRepository.LoadFromFile();
            _connectView.DataContext = _connectViewModel;
        }


        /// <summary>
        /// Saves both connection repositories, then removes exactly the handlers that
        /// SetConnectView and SetConnectEvents added.
        /// </summary>
        private void UnsetConnectView()
        {
            _repository.ConnectTcpRepository.SaveToFile();
            _repository.ConnectRepository.SaveToFile();
            _connectViewModel.DisposeEvents();
            _connectView.PasswordChanged -= view_PasswordChanged;
            _connectView.UsbPasswordChanged -= view_UsbPasswordChanged;
            _connectViewModel.PasswordChanged -= _connectViewModel_PasswordSet;
            _connectViewModel.UsbPasswordChanged -= _connectViewModel_UsbPasswordSet;
        }

        /// <summary>
        /// Passwords travel both ways: typing in the view reaches the view model through
        /// SetPassword, and values set in the view model are pushed back to the view.
        /// </summary>
        private void SetConnectEvents(ConnectView view)
        {
            view.PasswordChanged += view_PasswordChanged;
            view.UsbPasswordChanged += view_UsbPasswordChanged;

            _connectViewModel.PasswordChanged += _connectViewModel_PasswordSet;
            _connectViewModel.UsbPasswordChanged += _connectViewModel_UsbPasswordSet;
        }

        /// <summary>
        /// Runs on the timer's thread pool thread, so the hours are read there and the dialog is
        /// marshalled to the window's dispatcher. An earlier warning still open is closed first.
        /// ShowDialog blocks until the user closes the dialog, after which the field is cleared. A
        /// positive hour count, such as 5, shows the hours to expiry; 0 or less shows the limited
        /// functionality text.
        /// </summary>
        void ShowLicenseWarningDialog()
        {
            var hoursToExpire = License.Instance.TemporaryHoursToExpire;
            _window.Dispatcher.BeginInvoke((Action)(() =>
            {
                _licenseDialog?.Close();
                var dialog = new ErrorWindow();
                dialog.Closed += Window_LicenseWarningDialogClosed;
                _licenseDialog = dialog;
                dialog.ShowDialog(_window, SharedStrings.Resources.AppNameControlPanel, SharedStrings.Resources.Server_MainWindowViewModel_LicenseExceeded,
                    LicenseInfo + "\n\n" + (hoursToExpire > 0 ? string.Format(SharedStrings.Resources.Server_MainWindowViewModel_HoursToExpiration, hoursToExpire) : SharedStrings.Resources.Server_MainWindowViewModel_LimitedFunctionality));

                _licenseDialog = null;
            }));
        }

        /// <summary>
        /// A negative count starts the warning timer, whose first warning comes after 15 s and
        /// which repeats every 2 hours. A count of zero or more stops it. Example: -2 starts the
        /// timer, and a later 0 disposes it. Both helpers do nothing when the timer is already in
        /// the wanted state.
        /// </summary>
        void LicenseStateNotify(int minFreeLicenseCount)
        {
            bool StartTimer()
            {
                var result = false;
                if (_licenseWarningTimer == null)
                {
                    _licenseWarningTimer = new Timer(LicenseStateNotifyCallback,
                                                     null,
                                                     15000,//dueTime - how long to wait before new operation, in ms
                                                     7200000);//period - amount of time between invocations, in ms
                    result = true;
                }
                return result;
            }

            bool StopTimer()
            {
                var result = false;
                if (_licenseWarningTimer != null)
                {
                    _licenseWarningTimer.Dispose();
                    _licenseWarningTimer = null;
                    result = true;
                }
                return result;
            }

            if (minFreeLicenseCount >= 0)
            {
                StopTimer();
            }
            else
            {
                StartTimer();
            }
        }

        /// <summary>
        /// Passing 1, a non-negative count, always stops the timer.
        /// </summary>
        void DisposeLicenseStateNotify()
        {
            LicenseStateNotify(1);
        }

        /// <summary>
        /// Called on a thread pool thread by System.Threading.Timer at each period.
        /// </summary>
        void LicenseStateNotifyCallback(object state)
        {
            logger.Info("LicenseStateNotify callback");
            ShowLicenseWarningDialog();
        }

        public LicenseType LicenseType { get; set; }
        private void SetType(string licenseType)
        {
            int.TryParse(licenseType, out int type);
            if (LicenseType != (LicenseType)type)
                LicenseType = (LicenseType)type;
        }

        /// <summary>
        /// Forwards what the user types in the view's USB password box to the view model.
        /// </summary>
        private void view_UsbPasswordChanged(string password)
        {
            // set password in model
            _connectViewModel.SetUsbPassword(password);
        }

        /// <summary>
        /// Pushes a USB password set by the view model into the view.
        /// </summary>
        void _connectViewModel_UsbPasswordSet(string password)
        {
            _connectView.SetUsbPassword(password);
        }

        void _connectViewModel_Canceled()
        {
        }

        void _connectViewModel_PasswordSet(string password)
        {
            // set password in view
            _connectView.SetPassword(password);
        }

        /// <summary>
        /// Forwards what the user types in the view's password box to the view model.
        /// </summary>
        void view_PasswordChanged(string password)
        {
            _connectViewModel.SetPassword(password);
        }


        /// <summary>
        /// Stops the license timer, closes an open connection and resets the shared model.
        /// CheckIfDisconnect reaches this through Dispose before it returns to the connect page.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            DisposeLicenseStateNotify();

            if (_lnMain.IsConnected)
                _lnMain.Disconnect();

            if (EntityManagerProxy.Manager != null)
                EntityManagerProxy.Manager.Reset();
        }
    }
}
