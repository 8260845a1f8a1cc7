/*
 * Builds and runs the control panel's main menu. The logged-in user's admin flag and rights decide
 * which configuration, call log, map and surveillance pages appear. The menu stays empty until
 * LoggedUser raises UserIsReady; BuildMainMenu then fills MenuItems and LoadLayoutHandler is
 * raised. Requests from MenuNavigator select the configuration root and one of its pages.
 * OpenNewWindowCmd passes the selected page to OpenNewWindowHandler when CanOpenNewWindow allows
 * it. Save, undo and logout commands come from the constructor's caller, and both a reporting save
 * request and an empty menu call back into them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AppLib;
using AppLib.ModalDialogs;
using ServerViewLib;
using ServerViewLib.Configuration.CallServer;
using ServerViewLib.Configuration.ConfigManager;
using ServerViewLib.Configuration.MapsManager;
using ServerViewLib.Configuration.Reporting;
using ServerViewLib.Surveillance.Intercoms;
using ServerViewModelLib;
using ServerViewModelLib.Configuration.Reporting;
using serverModelLib;
using Strings = SharedStrings.Resources;

namespace ControlPanel;

public class MainMenuViewModel : System.ComponentModel.INotifyPropertyChanged
{
    #region Delegates
    public event Action<NewMenuItem> OpenNewWindowHandler;
    public event Action SaveLayoutHandler;
    public event Action LoadLayoutHandler;
    #endregion

    #region Private fields
    private LnMain _lnMain;
    private bool _hasDbErrors;
    private Window _window;
    /// <summary>
    /// Top-level roots. Each root is added only when it holds at least one page, and ClearMainMenu
    /// disposes them.
    /// </summary>
    private ObservableCollection<NewMenuItem> _menuItems;
    /// <summary>
    /// Save, undo and logout commands are supplied by the caller; only _openNewWindowCmd is created
    /// inside this class.
    /// </summary>
    private RelayCommand _saveDbCmd;
    private RelayCommand _undoAllCmd;
    private RelayCommand _openNewWindowCmd;
    private RelayCommand _logoutCmd;
    #endregion

    #region Constructor ===========================================================================================
    /// <summary>
    /// Nothing is built here; the menu fills only when LoggedUser raises UserIsReady, after the
    /// subscriptions below are in place.
    /// </summary>
    public MainMenuViewModel(LnMain lnMain, RelayCommand saveDbCmd, RelayCommand undoAllCmd, RelayCommand logout, Window window)
    {
        _lnMain = lnMain;
        _window = window;
        _saveDbCmd = saveDbCmd;
        _undoAllCmd = undoAllCmd;
        _logoutCmd = logout;
        LoggedUser.UserIsReady += LoggedUser_UserIsReadyEvent;
        MenuNavigator.NavigatingMenu += MenuNavigator_Navigating;
        _menuItems = new ObservableCollection<NewMenuItem>();
 
                
        _lnMain.DbHasErrorsChanged += DbCache_HasErrorsChanged;
             
        SetCommands();
    }

    /// <summary>
    /// Switches to a configuration page for an entity requested elsewhere. Each case selects the
    /// root whose HeaderKey is MainMenuConfiguration, then looks under SelectedMenuItem for the
    /// page of the matching view type. If that root is missing, the search runs in whichever root
    /// was already selected. When no such page is found, for example because BuildMainMenu skipped
    /// it for lack of rights, an access error dialog is shown instead.
    /// </summary>
    private void MenuNavigator_Navigating(IEntityBase entity, MenuType menuType)
    {
        switch (menuType)
        {
            case MenuType.Call:
            {
                NewMenuItem parentItem = MenuItems.FirstOrDefault(x => x.HeaderKey == "MainMenuConfiguration");
                if (parentItem != null)
                {
                    SelectedMenuItem =  parentItem;
                    // The Selected properties are plain auto-properties, so the change
                    // notification has to be raised by hand for bound views to follow.
                    OnPropertyChanged("SelectedMenuItem");
                }

                if (SelectedMenuItem != null)
                {
                    NewMenuItem item = SelectedMenuItem.Items.FirstOrDefault(x => x.Page is LiftsView);
                    if (item != null)
                    {
                        SelectedSubMenuItem = item;
                        OnPropertyChanged("SelectedSubMenuItem");
                        // The entity is handed on only after the lifts page has been selected and
                        // announced.
                        MenuNavigator.NavigateConcreteEntity(entity);
                    }
                    else
                    {
                        new ErrorWindow().ShowDialog(Application.Current.MainWindow, Strings.MainMenuViewModel_Navigator_AccessErrorTitle, Strings.MainMenuViewModel_Navigator_AccessErrorMessage, Strings.MainMenuViewModel_Navigator_AccessErrorSolution);
                    }
                }
                break;
            }
            // Map requests only select the storage manager page; unlike the Call and User cases,
            // the entity is not passed on.
            case MenuType.Map:
            {
                NewMenuItem parentItem = MenuItems.FirstOrDefault(x => x.HeaderKey == "MainMenuConfiguration");
                if (parentItem != null)
                {
                    SelectedMenuItem = parentItem;
                    OnPropertyChanged("SelectedMenuItem");
                }

                if (SelectedMenuItem != null)
                {
                    NewMenuItem item = SelectedMenuItem.Items.FirstOrDefault(x => x.Page is StorageManagerView);
                    if(item != null)
                    {
                        SelectedSubMenuItem = item;
                        OnPropertyChanged("SelectedSubMenuItem");
                    }
                    else
                    {
                        new ErrorWindow().ShowDialog(Application.Current.MainWindow, Strings.MainMenuViewModel_Navigator_AccessErrorTitle, Strings.MainMenuViewModel_Navigator_AccessErrorMessage, Strings.MainMenuViewModel_Navigator_AccessErrorSolution);
                    }
                }
                break;
            }
            // Same steps as Call, targeting the users page.
            case MenuType.User:
            {
                NewMenuItem parentItem = MenuItems.FirstOrDefault(x => x.HeaderKey == "MainMenuConfiguration");
                if (parentItem != null)
                {
                    SelectedMenuItem = parentItem;
                    OnPropertyChanged("SelectedMenuItem");
                }

                if (SelectedMenuItem != null)
                {
                    NewMenuItem item = SelectedMenuItem.Items.FirstOrDefault(x => x.Page is UsersView);
                    if(item != null)
                    {
                        SelectedSubMenuItem = item;
                        OnPropertyChanged("SelectedSubMenuItem");
                        MenuNavigator.NavigateConcreteEntity(entity);
                    }
                    else
                    {
                        new ErrorWindow().ShowDialog(Application.Current.MainWindow, Strings.MainMenuViewModel_Navigator_AccessErrorTitle, Strings.MainMenuViewModel_Navigator_AccessErrorMessage, Strings.MainMenuViewModel_Navigator_AccessErrorSolution);
                    }
                }
                break;
            }
                
        }
    }

    /// <summary>
    /// Copies the database error flag into HasDbErrors so that bindings are notified.
    /// </summary>
    private void DbCache_HasErrorsChanged(bool hasErrors)
    {
        HasDbErrors = hasErrors;
    }
    #endregion

    #region Private methods =======================================================================================
    private void SetCommands()
    {
        // Pairs OpenNewWindow with CanOpenNewWindow as its enabled check.
        _openNewWindowCmd = new RelayCommand(param => OpenNewWindow(), param => CanOpenNewWindow(), "OpenNewWindow");
    }

    /// <summary>
    /// Only the alarm, checking and outgoing call logs and intercom surveillance can be opened in a
    /// window. Each can be opened only while no window owned by the main window already shows that
    /// view type. Example: with the alarm log selected and no owned AlarmCallView window, the first
    /// test fails and the method returns true. Once such a window exists, the later tests pass and,
    /// since the page is not IntercomsSurveillance, it returns false. Any other page, such as
    /// Users, passes all three tests and also returns false.
    /// </summary>
    private bool CanOpenNewWindow() 
    {
        if (SelectedSubMenuItem != null)
        {
            if (!(SelectedSubMenuItem.Page is AlarmCallView) || Application.Current.MainWindow.OwnedWindows.Cast<Window>().Any(x => x.Content is AlarmCallView))
            {
                if (!(SelectedSubMenuItem.Page is CheckingCallView) || Application.Current.MainWindow.OwnedWindows.Cast<Window>().Any(x => x.Content is CheckingCallView))
                {
                    if (!(SelectedSubMenuItem.Page is OutgoingCallView) || Application.Current.MainWindow.OwnedWindows.Cast<Window>().Any(x => x.Content is OutgoingCallView))
                    {
                        if (SelectedSubMenuItem.Page is IntercomsSurveillance)
                        {
                            return !(
                                Application.Current.MainWindow.OwnedWindows.Cast<Window>()
                                    .Any(x => x.Content is IntercomsSurveillance));
                        }
                        
                        // Reached for pages outside the four detachable kinds, and for call logs
                        // whose view is already open in an owned window.
                        return false;
                    }
                }
            }
            // Reached only when one of the three call-log pages is selected and no owned window
            // shows that view yet.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing when no handler is attached or nothing is selected. The handler receives the
    /// whole menu item, not just its page.
    /// </summary>
    private void OpenNewWindow()
    {
        if (OpenNewWindowHandler != null)
            if (SelectedSubMenuItem != null)
                OpenNewWindowHandler(SelectedSubMenuItem);
    }
    #region Save database
    private bool CanSaveDb()
    {
        // Uses the non-short-circuit &, so DbCanSave is evaluated even while not connected.
        return _lnMain.IsConnected & _lnMain.DbCanSave();
    }

    private void SaveDb()
    {
        // Saving completes through the SaveDbDone callback rather than on return.
        _lnMain.DbSave(SaveDbDone);
    }

    private void SaveDbDone(bool saved)
    {
        // Makes WPF re-run CanExecute on commands so that enabled states reflect the state after
        // saving. The saved flag itself is not read.
        CommandManager.InvalidateRequerySuggested();
    }
    #endregion

    private void SaveLayout()
    {
        SaveLayoutHandler?.Invoke();
    }

    private void LoadLayout()
    {
        LoadLayoutHandler?.Invoke();
    }

    private void LoggedUser_UserIsReadyEvent()
    {
        BuildMainMenu();
        // Layout is loaded only after the menu is built, so subscribers restoring it find the
        // pages already in MenuItems.
        LoadLayout();
    }

    /// <summary>
    /// Creates the Configuration, Calls, Map and Surveillance roots in that order. A page is added
    /// to a root only when the user is an administrator or holds that page's right, and a root goes
    /// into MenuItems only if it ended up with pages. Context menu entries cast the page's
    /// DataContext to its view model type to bind commands. MenuItems is appended to, not reset, so
    /// ClearMainMenu has to run before a rebuild.
    /// </summary>
    private void BuildMainMenu()
    {
        NewMenuItem configurationRoot = new NewMenuItem(Strings.MainMenuConfiguration, "MainMenuConfiguration");
        // Shared by the lifts page and the intercom surveillance page. Both pages are gated by the
        // same LiftManagement check, so this is set whenever the surveillance page is built.
        LiftsViewModel liftsViewModel = null;
        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LiftManagement)
        {
            NewMenuItem item = new NewMenuItem(Strings.Intercoms, "Intercoms", typeof(LiftsView)) { IsPinViewVisible = false };
            configurationRoot.Items.Add(item);
            ((LiftsView)item.Page).VM = (liftsViewModel = new LiftsViewModel());

            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).CreateLiftRootCmd, Content = Strings.CreateLift, StringIcon = "\ue109" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).DeleteCmd, Content = Strings.DeleteLift, StringIcon = "\ue108" });
            // Export is always listed but enabled only with the separate ExportLifts right. It
            // opens a nested menu from ExportContextContent instead of running a command.
            item.ContextMenuItems.Add(new ContextMenuItem { IsEnabled = LoggedUser.User.Rights.ExportLifts, HasContextMenu = true, ContextContent = ((LiftsViewModel)item.Page.DataContext).ExportContextContent, Content = Strings.ExportUnderlineE, StringIcon = "\ue15e" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).ImportCmd, Content = Strings.ImportUnderlineM, StringIcon = "\ue15e" });
        }


        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.UserManagement)
        {
            NewMenuItem item = new NewMenuItem(Strings.Users, "Users", typeof(UsersView));
            configurationRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((UsersViewModel)item.Page.DataContext).CreateUserRootCmd, Content = Strings.CreateUser, StringIcon = "\ue109" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((UsersViewModel)item.Page.DataContext).DeleteCmd, Content = Strings.DeleteUser, StringIcon = "\ue108" });
            // As for lifts, export additionally needs the ExportUsers right.
            item.ContextMenuItems.Add(new ContextMenuItem { IsEnabled = LoggedUser.User.Rights.ExportUsers, HasContextMenu = true, ContextContent = ((UsersViewModel)item.Page.DataContext).ExportContextContent, Content = Strings.ExportUnderlineE, StringIcon = "\ue15e" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((UsersViewModel)item.Page.DataContext).ImportCmd, Content = Strings.ImportUnderlineM, StringIcon = "\ue15e" });
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.RoleManagement)
        {
            NewMenuItem item = new NewMenuItem(Strings.Roles, "Roles", typeof(RolesView));
            configurationRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((RolesViewModel)item.Page.DataContext).CreateRoleCmd, Content = Strings.CreateRole, StringIcon = "\ue109" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((RolesViewModel)item.Page.DataContext).DeleteCmd, Content = Strings.DeleteRole, StringIcon = "\ue108" });
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.GroupManagement)
        {
            // Created as an instance rather than from a type so that the view can be given the
            // main window.
            NewMenuItem item = new NewMenuItem(Strings.Groups, "Groups", new GroupsView { MainWindow = _window });
            configurationRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((GroupsViewModel)item.Page.DataContext).CreateGroupCmd, Content = Strings.CreateGroup, StringIcon = "\ue109" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((GroupsViewModel)item.Page.DataContext).DeleteCmd, Content = Strings.DeleteGroup, StringIcon = "\ue108" });
        }
        
        //Settings
        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.CheckingCallsSettings)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_RoleDetailView_CallServer, "Server_RoleDetailView_CallServer", typeof(CallServerView));
            configurationRoot.Items.Add(item);
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.EmailServer)
        {
            ReportingViewModel vm = new ReportingViewModel(_window);
            // Save requests from the reporting view model are routed to model_SaveDbRequest, which
            // runs the injected save command.
            vm.SaveDbRequest += model_SaveDbRequest;
            NewMenuItem item = new NewMenuItem(Strings.EmailServerMenu, "EmailServerMenu", new ReportingView { DataContext = vm, MainWindow = _window });
            configurationRoot.Items.Add(item);
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.Maps)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_MapsManagerView_MapsManager, "Server_MapsManagerView_MapsManager", typeof(MapsManagerView));
            configurationRoot.Items.Add(item);
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.Plans)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_PlansManagerView_PlansManager, "Server_PlansManagerView_PlansManager", typeof(PlansManagerView));
            configurationRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((PlansManagerViewModel)item.Page.DataContext).AddPlanCmd, Content = Strings.Server_PlansManagerView_AddPlan, StringIcon = "\ue109" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((PlansManagerViewModel)item.Page.DataContext).DeleteCmd, Content = Strings.Server_PlansManagerView_DeletePlan, StringIcon = "\ue108" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((PlansManagerViewModel)item.Page.DataContext).ChangePlanCmd, Content = Strings.Server_PlansManagerView_ChangePlan, StringIcon = "\ue13c" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((PlansManagerViewModel)item.Page.DataContext).DownloadPlanCmd, Content = Strings.Server_PlansManagerView_SaveOnDisk, StringIcon = "\ue118" });
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.Storages)
        {
            configurationRoot.Items.Add(new NewMenuItem(Strings.Server_StorageManagerView_Storagemanager, "Server_StorageManagerView_Storagemanager", typeof(StorageManagerView)));
        } 
        else 
        {
            // Storages are initialised here only when the storage manager page is not added.
            Storages.InitStorages();
        }

        // An empty root is left out of the menu entirely.
        if (configurationRoot.Items.Count > 0)
        {
            _menuItems.Add(configurationRoot);
        }

        // Added after the root was placed in MenuItems. An administrator passes every earlier
        // check, so the root is already present and shows this page too.
        if (LoggedUser.User.IsAdmin)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_ConfigManagerView_ConfigManager, "Server_ConfigManagerView_ConfigManager", typeof(ConfigManagerView));
            configurationRoot.Items.Add(item);
        }

        

        //Calls
        NewMenuItem callsRoot = new NewMenuItem(Strings.Calls, "Calls");

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsAlarmCalls)
        {
            // Call-log and intercom surveillance pages set IsPinViewVisible to true, while the
            // lifts page sets it to false.
            NewMenuItem item = new NewMenuItem(Strings.Server_RoleDetailView_LogsAlarmCalls, "Server_RoleDetailView_LogsAlarmCalls", typeof(AlarmCallView)) { IsPinViewVisible = true };
            callsRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((AlarmCallViewModel)item.Page.DataContext).LoadArchivedCallsCmd, Content = Strings.MainMenu_LoadCallsFromArchive, StringIcon = "\ue118" } );           
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsCheckingCalls)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_RoleDetailView_LogsCheckingCalls, "Server_RoleDetailView_LogsCheckingCalls", typeof(CheckingCallView)) {IsPinViewVisible = true};
            callsRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((CheckingCallViewModel)item.Page.DataContext).LoadArchivedCallsCmd, Content = Strings.MainMenu_LoadCallsFromArchive, StringIcon = "\ue118" });
        }


        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsOutgoingCalls)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_RoleDetailView_LogsOutgoingCalls, "Server_RoleDetailView_LogsOutgoingCalls", typeof(OutgoingCallView)) { IsPinViewVisible = true };
            callsRoot.Items.Add(item);
        }

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LogsErrorCalls)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_RoleDetailView_LogsErrorCalls, "Server_RoleDetailView_LogsErrorCalls", typeof(ErrorCallsView)) { IsPinViewVisible = true };
            callsRoot.Items.Add(item);
        }

        if (callsRoot.Items.Count > 0)
        {
            _menuItems.Add(callsRoot);
        }



        //Map
        NewMenuItem mapRoot = new NewMenuItem(Strings.Map, "Map");

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.SurveillanceGlobalMap)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_SurveillanceView_GlobalMapSurveillance, "Server_SurveillanceView_GlobalMapSurveillance", typeof(GlobalMapView));
            mapRoot.Items.Add(item);
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((GlobalMapViewModel)item.Page.DataContext).RefreshCmd, Content = Strings.Server_SurveillanceView_RefreshLifts, StringIcon = "\ue117" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((GlobalMapViewModel)item.Page.DataContext).ResetCmd, Content = Strings.ResetFilters, StringIcon = "\ue10a" });
        }

        if (mapRoot.Items.Count > 0)
        {
            _menuItems.Add(mapRoot);
        }


        //Intercoms
        NewMenuItem surveillanceRoot = new NewMenuItem(Strings.Surveillance, "Surveillance");

        if (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LiftManagement)
        {
            NewMenuItem item = new NewMenuItem(Strings.Server_SurveillanceView_IntercomSurveillance, "Server_SurveillanceView_IntercomSurveillance", typeof(IntercomsSurveillance)) { IsPinViewVisible = true };
            surveillanceRoot.Items.Add(item);
            // Replaces the page's own DataContext with the lifts page's view model, so the
            // commands below act on that shared instance.
            item.Page.DataContext = liftsViewModel;
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).ConnectAllLiftsCmd, Content = Strings.LiftsSurveillanceStart, StringIcon = "\ue111" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).DisconnectAllLiftsCmd, Content = Strings.LiftsSurveillanceEnd, StringIcon = "\ue10a" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).ZoomInCmd, Content = Strings.ZoomIn, StringIcon = "\ue109" });
            item.ContextMenuItems.Add(new ContextMenuItem { Command = ((LiftsViewModel)item.Page.DataContext).ZoomOutCmd, Content = Strings.ZoomOut, StringIcon = "\ue108" });
        }

        if (surveillanceRoot.Items.Count > 0)
        {
            _menuItems.Add(surveillanceRoot);
        }

        // No root survived, meaning the user holds none of the rights checked above; this cannot
        // happen for an administrator. The user is logged out and then told why.
        if (_menuItems.Count == 0)
        {
            LogoutCmd.Execute(false);
            // The dialog call is not awaited, so BuildMainMenu returns while it is still showing.
            InformationWindow.ShowDialogStaticAsync(_window, LnApp.AppName, Strings.ControlPanelNoRights, Strings.ControlPanelNoRightsSugg);
        }
    }

    /// <summary>
    /// Disposes every root before emptying the collection, because the disposal loop iterates the
    /// items that Clear removes.
    /// </summary>
    public void ClearMainMenu()
    {
        DisposeAllObjects();
        _menuItems.Clear();
    }

    private void DisposeAllObjects()
    {
        // Disposes only the top-level roots held in MenuItems.
        foreach (NewMenuItem subRoot in _menuItems)
        {
            subRoot.Dispose();
        }
    }
    #endregion

    #region Public properties =====================================================================================
    public bool HasDbErrors
    {
        get { return _hasDbErrors; }
        // Raises PropertyChanged on every set, even when the value is unchanged.
        set { _hasDbErrors = value; OnPropertyChanged("HasDbErrors"); }
    }
    public ObservableCollection<NewMenuItem> MenuItems
    {
        get { return _menuItems; }
    }

    public RelayCommand SaveDbCmd
    {
        get { return _saveDbCmd; }
    }

    public RelayCommand UndoAllCmd
    {
        get { return _undoAllCmd; }
    }

    public RelayCommand OpenNewWindowCmd
    {
        get { return _openNewWindowCmd; }
    }

    public RelayCommand LogoutCmd
    {
        get { return _logoutCmd; }
    }

    /// <summary>
    /// Setting these raises no PropertyChanged, so callers that need the view updated raise it
    /// themselves, as MenuNavigator_Navigating does.
    /// </summary>
    public NewMenuItem SelectedSubMenuItem { get; set; }
    public NewMenuItem SelectedMenuItem { get; set; }

    #endregion

    #region Event Handlers
    private void model_SaveDbRequest()
    {
        // Runs the caller-supplied save command directly, with a null parameter and no CanExecute
        // check.
        _saveDbCmd.Execute(null);
    }
    #endregion

    #region INotifyPropertyChanged Member
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string name)
    {
        // Skipped when nothing is subscribed.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
    #endregion
}
