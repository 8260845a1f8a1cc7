/*
 * Code-behind for the main window, which does three things. It swaps size-specific style
 * dictionaries as the window is resized. It forwards five routed commands to the page inside the
 * current content item. It restores the window's placement from the app config and saves it back.
 * Setting ContentContext rebuilds the keyboard shortcuts from whichever of ICreate, IDelete,
 * IImport, IExport and IResetFilter the item's page implements, and each CanExecute handler
 * enables its command only for such a page. Placement is read in SetPosition on Loaded and written
 * in Window_Closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using AppLib;
using AppLib.Settings;
using ServerViewModelLib.ConfigAppData;
using ServerViewLib.Utils;
using ServerViewLib;
using SharedStyles;

namespace ControlPanel
{
  public partial class MainWindowView : Window
  {
    #region Members
    /// <summary>
    /// The key gesture for each command comes from the current page in SetInputBindings. The
    /// handlers look the page up again when they run, so the commands themselves hold no page
    /// state.
    /// </summary>
    public static readonly RoutedUICommand CreateCommand = new RoutedUICommand("CreateCommand", "CreateCommand", typeof(MainWindowView));
    public static readonly RoutedUICommand DeleteCommand = new RoutedUICommand("DeleteCommand", "DeleteCommand", typeof(MainWindowView));
    public static readonly RoutedUICommand ExportCommand = new RoutedUICommand("ExportCommand", "ExportCommand", typeof(MainWindowView));
    public static readonly RoutedUICommand ImportCommand = new RoutedUICommand("ImportCommand", "ImportCommand", typeof(MainWindowView));
    public static readonly RoutedUICommand ResetFilterCommand = new RoutedUICommand("ResetFilterCommand", "ResetFilterCommand", typeof(MainWindowView));
    #endregion Members

    #region Constructor
    public MainWindowView()
    {
      InitializeComponent();
      this.SizeChanged += MainWindowView_SizeChanged;
    }

    /// <summary>
    /// The size band whose style dictionaries are loaded. The resize handler swaps dictionaries
    /// only when the band changes, so resizing within one band does no work. It starts at the
    /// enum's default value.
    /// </summary>
    Resolutions used;
    /// <summary>
    /// The band is picked from width plus height, frame included. A 1024x768 window sums to 1792
    /// and lands in the 1024 band (1700 to 2133). A 1366x768 window sums to exactly 2134 and lands
    /// in the 1366 band (up to 2799). Anything below 1700 or from 2800 up, such as 1920x1080 at
    /// 3000, uses the standard styles.
    /// </summary>
    void MainWindowView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      double sum = ActualWidth + ActualHeight;
      if ((sum >= 1700) && (sum < 1366 + 768))
      {
        if (used == Resolutions.Unknown || used != Resolutions.Width1024)
        {
          used = Resolutions.Width1024;
          // A count of seven means the pair from an earlier band sits at indexes 5 and 6. Index 6
          // is removed first so that index 5 still points at the right entry. Refresh later reads
          // index 5 as the global style, which holds only if exactly five dictionaries come before
          // the pair.
          if (Application.Current.Resources.MergedDictionaries.Count == 7)
          {
            Application.Current.Resources.MergedDictionaries.RemoveAt(6);
            Application.Current.Resources.MergedDictionaries.RemoveAt(5);
          }
          Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/SharedStyles;component/Styles/GlobalStyle1024x768Dictionary.xaml", UriKind.Absolute) });
          // The panel dictionary is added after the global one, so where both define a key, WPF's
          // lookup takes the later dictionary's value.
          Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Styles/ControlPanelDictionary.xaml", UriKind.RelativeOrAbsolute) });
          Refresh();
        }
      }
      else if ((sum >= 1366 + 768) && (sum < 2800))
      {
        if (used == Resolutions.Unknown || used != Resolutions.Width1366)
        {
          used = Resolutions.Width1366;
          if (Application.Current.Resources.MergedDictionaries.Count == 7)
          {
            Application.Current.Resources.MergedDictionaries.RemoveAt(6);
            Application.Current.Resources.MergedDictionaries.RemoveAt(5);
          }
          Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/SharedStyles;component/Styles/GlobalStyle1366x768Dictionary.xaml", UriKind.Absolute) });
          Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Styles/ControlPanelDictionary.xaml", UriKind.RelativeOrAbsolute) });
          Refresh();
        }
      }
      else
      {
        if (used == Resolutions.Unknown || used != Resolutions.Standard)
        {
          used = Resolutions.Standard;
          if (Application.Current.Resources.MergedDictionaries.Count == 7)
          {
            Application.Current.Resources.MergedDictionaries.RemoveAt(6);
            Application.Current.Resources.MergedDictionaries.RemoveAt(5);
          }
          Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/SharedStyles;component/Styles/GlobalStyleDictionary.xaml", UriKind.Absolute) });
          Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("Styles/ControlPanelDictionary.xaml", UriKind.RelativeOrAbsolute) });
          Refresh();
        }
      }
    }

    /// <summary>
    /// Replaces each application-level implicit style, keyed by control type, with the named style
    /// from the global dictionary at index 5. Entries placed directly in the Application resources
    /// are found before merged ones, so the current band's styles win for every listed type. Remove
    /// must come before Add, because ResourceDictionary.Add throws when the key already exists.
    /// </summary>
    private void Refresh()
    {
      Application.Current.Resources.Remove(typeof(TextBox));
      Application.Current.Resources.Add(typeof(TextBox), Application.Current.Resources.MergedDictionaries[5]["TextBoxStyle"]);
      Application.Current.Resources.Remove(typeof(CheckBox));
      Application.Current.Resources.Add(typeof(CheckBox), Application.Current.Resources.MergedDictionaries[5]["CheckBoxStyle"]);
      Application.Current.Resources.Remove(typeof(PasswordBox));
      Application.Current.Resources.Add(typeof(PasswordBox), Application.Current.Resources.MergedDictionaries[5]["PasswordBoxStyle"]);
      Application.Current.Resources.Remove(typeof(PasswordBox2N));
      Application.Current.Resources.Add(typeof(PasswordBox2N), Application.Current.Resources.MergedDictionaries[5]["PasswordBox2NStyle"]);
      Application.Current.Resources.Remove(typeof(ResetTextBox2N));
      Application.Current.Resources.Add(typeof(ResetTextBox2N), Application.Current.Resources.MergedDictionaries[5]["ResetTextBox2NStyle"]);
      Application.Current.Resources.Remove(typeof(Label));
      // Label takes LabelStyle2 rather than a key matching its type name like the others.
      Application.Current.Resources.Add(typeof(Label), Application.Current.Resources.MergedDictionaries[5]["LabelStyle2"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadTreeView));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadTreeView), Application.Current.Resources.MergedDictionaries[5]["RadTreeViewStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadListBox));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadListBox), Application.Current.Resources.MergedDictionaries[5]["RadListBoxStyle"]);
      Application.Current.Resources.Remove(typeof(ListBox));
      Application.Current.Resources.Add(typeof(ListBox), Application.Current.Resources.MergedDictionaries[5]["ListBoxStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadColorPicker));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadColorPicker), Application.Current.Resources.MergedDictionaries[5]["RadColorPickerStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadSlider));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadSlider), Application.Current.Resources.MergedDictionaries[5]["RadSliderStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadComboBox));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadComboBox), Application.Current.Resources.MergedDictionaries[5]["RadComboBoxStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadProgressBar));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadProgressBar), Application.Current.Resources.MergedDictionaries[5]["RadProgressBarStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadNumericUpDown));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadNumericUpDown), Application.Current.Resources.MergedDictionaries[5]["RadNumericUpDownStyle"]);
      Application.Current.Resources.Remove(typeof(Button));
      Application.Current.Resources.Add(typeof(Button), Application.Current.Resources.MergedDictionaries[5]["ButtonStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadDateTimePicker));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadDateTimePicker), Application.Current.Resources.MergedDictionaries[5]["RadDateTimePickerStyle"]);
      Application.Current.Resources.Remove(typeof(RadioButton));
      Application.Current.Resources.Add(typeof(RadioButton), Application.Current.Resources.MergedDictionaries[5]["RadioButtonStyle"]);
      Application.Current.Resources.Remove(typeof(Telerik.Windows.Controls.RadMap));
      Application.Current.Resources.Add(typeof(Telerik.Windows.Controls.RadMap), Application.Current.Resources.MergedDictionaries[5]["RadMapStyle"]);
    }

    private void Window_Closed(object sender, EventArgs e)
    {
      // The actual size includes the frame, as Width and Height do, so it is saved as it is for
      // SetPosition to assign on the next start.
      AppConfigProvider<ConfigData>.GetConfigData.WindowHeight = this.ActualHeight;
      AppConfigProvider<ConfigData>.GetConfigData.WindowWidth = this.ActualWidth;
      
      // Position and state are saved alongside the size. When they are read back, SetPosition
      // clamps them onto the screen and turns a minimized state into maximized.
      AppConfigProvider<ConfigData>.GetConfigData.WindowLeft = this.Left;
      AppConfigProvider<ConfigData>.GetConfigData.WindowTop = this.Top;
      AppConfigProvider<ConfigData>.GetConfigData.WindowState = this.WindowState;

      AppConfigProvider<ConfigData>.SaveConfigData();
    }
    #endregion Constructor

    #region ICommands
    /// <summary>
    /// This relies on ResetFilterCanExecuted having enabled the command, which happens only when
    /// the page implements IResetFilter. The other Executed handlers rely on their CanExecute
    /// handlers in the same way.
    /// </summary>
    private void ResetFilterExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      (((ContentContext as AppLib.NewMenuItem).Page) as IResetFilter).ResetFilter();
    }

    /// <summary>
    /// ContentContext must hold a NewMenuItem whenever commands are queried, because its Page is
    /// read directly. Reset filter has no further condition: any page implementing IResetFilter
    /// enables it.
    /// </summary>
    private void ResetFilterCanExecuted(object sender, CanExecuteRoutedEventArgs e)
    {
      Page page = ((ContentContext as AppLib.NewMenuItem).Page);
      e.CanExecute = ((page as IResetFilter) != null);
    }

    /// <summary>
    /// Export is enabled only when the page implements IExport and its CanExecuteExport returns
    /// true. A page without the interface disables it, and Delete and Import below use the same
    /// two-step test.
    /// </summary>
    private void ExportCanExecuted(object sender, CanExecuteRoutedEventArgs e)
    {
      Page page = ((ContentContext as AppLib.NewMenuItem).Page);
      if (((page) as IExport) != null)
      {
        e.CanExecute = (page as IExport).CanExecuteExport();
      }
      else
      {
        e.CanExecute = false;
      }
    }

    private void ExportExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      (((ContentContext as AppLib.NewMenuItem).Page) as IExport).ExecuteExport();
    }

    private void CreateCanExecuted(object sender, CanExecuteRoutedEventArgs e)
    {
      Page page = ((ContentContext as AppLib.NewMenuItem).Page);
      // A page that does not implement ICreate can't create, as in the other CanExecute handlers.
      e.CanExecute = ((page as ICreate)?.CanExecuteCreate() == true);
    }

    private void CreateExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      (((ContentContext as AppLib.NewMenuItem).Page) as ICreate).ExecuteCreate();
    }

    private void DeleteCanExecuted(object sender, CanExecuteRoutedEventArgs e)
    {
      Page page = ((ContentContext as AppLib.NewMenuItem).Page);
      if (((page) as IDelete) != null)
      {
        e.CanExecute = (page as IDelete).CanExecuteDelete();
      }
      else
      {
        e.CanExecute = false;
      }
    }

    private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      (((ContentContext as AppLib.NewMenuItem).Page) as IDelete).ExecuteDelete();
    }

    private void ImportCanExecuted(object sender, CanExecuteRoutedEventArgs e)
    {
      Page page = ((ContentContext as AppLib.NewMenuItem).Page);
      if (((page) as IImport) != null)
      {
        e.CanExecute = (page as IImport).CanExecuteImport();
      }
      else
      {
        e.CanExecute = false;
      }
    }

    private void ImportExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      (((ContentContext as AppLib.NewMenuItem).Page) as IImport).ExecuteImport();
    }

    /// <summary>
    /// Backing field for ContentContext. Change it only through the property so the key bindings
    /// stay in step with the page; every assignment rebuilds them, even when the same item is set
    /// again.
    /// </summary>
    private object _contentContext;

    public object ContentContext
    {
      get
      {
        return _contentContext;
      }
      set
      {
        _contentContext = value;
        SetInputBindings(value);
      }
    }

    /// <summary>
    /// Rebuilds the window's key bindings from the item's page: one binding per implemented
    /// interface, using the key and modifiers that page supplies. A non-null item must be a
    /// NewMenuItem, since menuItem.Page is read directly. KeyGesture throws NotSupportedException
    /// for some combinations, such as a plain letter key with no modifiers, so pages must supply
    /// usable pairs.
    /// </summary>
    private void SetInputBindings(object item)
    {

      NewMenuItem menuItem = item as NewMenuItem;
      // The old bindings are cleared first so shortcuts from the previous page cannot fire against
      // the new one, nor against no page.
      this.InputBindings.Clear();
      if (item == null)
      {
        return;
      }
      // The checks are independent, so a page implementing several interfaces gets a binding for
      // each.
      if ((menuItem.Page as ICreate) != null)
      {
        InputBindings.Add(new KeyBinding( CreateCommand,  new KeyGesture(((ICreate)menuItem.Page).CreateKey, ((ICreate)menuItem.Page).CreateModifierKeys)));
      }
      if ((menuItem.Page as IDelete) != null)
      {
        InputBindings.Add(new KeyBinding( DeleteCommand,  new KeyGesture(((IDelete)menuItem.Page).DeleteKey, ((IDelete)menuItem.Page).DeleteModifierKeys)));
      }
      if ((menuItem.Page as IImport) != null)
      {
        InputBindings.Add(new KeyBinding( ImportCommand, new KeyGesture(((IImport)menuItem.Page).ImportKey, ((IImport)menuItem.Page).ImportModifierKeys)));
      }      
      if ((menuItem.Page as IExport) != null)
      {
        InputBindings.Add(new KeyBinding( ExportCommand, new KeyGesture(((IExport)menuItem.Page).ExportKey, ((IExport)menuItem.Page).ExportModifierKeys)));
      }   
      if ((menuItem.Page as IResetFilter) != null)
      {
        InputBindings.Add(new KeyBinding( ResetFilterCommand, new KeyGesture(((IResetFilter)menuItem.Page).ResetFilterKey, ((IResetFilter)menuItem.Page).ResetFilterModifierKeys)));
      }
    }
    #endregion ICommands

    #region Methods
    /// <summary>
    /// Tells IsBusyWindow whether this window is active; Window_Deactivated sets the flag back to
    /// false.
    /// </summary>
    private void Window_Activated(object sender, EventArgs e)
    {
      IsBusyWindow.IsActivated = true;
    }

    private void Window_Deactivated(object sender, EventArgs e)
    {
      IsBusyWindow.IsActivated = false;
    }

    /// <summary>
    /// Restores the saved size and position, fitted to the virtual screen that spans all monitors.
    /// Size is capped at the screen size first, then Left and Top are clamped so the whole window
    /// fits. With a 1920x1080 screen at 0,0 and a saved width of 1200 at Left 1000, the largest
    /// allowed Left is 1920 - 1200 = 720, so the window opens at 720. A saved width of 2500 becomes
    /// 1920, and Left becomes 0.
    /// </summary>
    private void SetPosition()
    {
      double newWidth = Math.Min(AppConfigProvider<ConfigData>.GetConfigData.WindowWidth,
        SystemParameters.VirtualScreenWidth);
      double newHeight = Math.Min(AppConfigProvider<ConfigData>.GetConfigData.WindowHeight,
        SystemParameters.VirtualScreenHeight);
      double newLeftMin = SystemParameters.VirtualScreenLeft;
      double newLeftMax = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - newWidth;
      double newTopMin = SystemParameters.VirtualScreenTop;
      double newTopMax = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - newHeight;

      this.Left = Math.Max(newLeftMin, Math.Min(newLeftMax,AppConfigProvider<ConfigData>.GetConfigData.WindowLeft));
      this.Top = Math.Max(newTopMin, Math.Min(newTopMax, AppConfigProvider<ConfigData>.GetConfigData.WindowTop));

      this.Width = newWidth;
      this.Height = newHeight;

      // A window closed while minimized reopens maximized; any other saved state is used as is.
      WindowState = AppConfigProvider<ConfigData>.GetConfigData.WindowState == WindowState.Minimized
        ? WindowState.Maximized
        : AppConfigProvider<ConfigData>.GetConfigData.WindowState;
    }

    /// <summary>
    /// The saved size and position are applied here, after InitializeComponent has set up the
    /// window from its XAML.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      SetPosition();
    }

    /// <summary>
    /// Access keys fire only with Alt held. Otherwise the press is swallowed by clearing its target
    /// and marking it handled, so a plain letter does not activate an underlined control. Enter is
    /// exempt because WPF registers a default button under the "\r" access key, so Enter still
    /// presses it.
    /// </summary>
    private void Window_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
    {
      if ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt && e.Key != "\r")
      {
        e.Target = null;
        e.Handled = true;
      }
    }
    #endregion Methods
  }
}
