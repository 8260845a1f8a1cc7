/*
 * Code-behind for a reporting page whose ReportingViewModel arrives as a DataContext set from
 * outside. The page listens for the view model's three filter-settings events. For each event it
 * opens the matching modal filter window, bound to the filter view model passed in and owned by
 * MainWindow. Only when the dialog returns true is the filter handed back to the view model.
 */
using AppLib;
using ServerViewModelLib;
using ServerViewModelLib.Configuration.Reporting;
using SharedStyles;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ServerViewLib.Configuration.Reporting
{
  /// <summary>
  /// Interaction logic for ReportingView.xaml
  /// </summary>
  public partial class ReportingView : Page, IDisposable
  {
    #region Fields (1)

    private ReportingViewModel vm;
    #endregion Fields

    /// <summary>
    /// MainWindow becomes the Owner of each filter dialog, so it must be set before a filter is
    /// invoked. If it is null, the dialog opens without an owner.
    /// </summary>
    public Window MainWindow { get; set; }

    #region Constructors (1)

    public ReportingView()
    {
      InitializeComponent();

      // The view model is not created here, so the handlers can only be wired up once a
      // DataContext is assigned.
      this.DataContextChanged += new DependencyPropertyChangedEventHandler(ReportingView_DataContextChanged);
    }

    /// <summary>
    /// Handlers are moved from the old vm to the new DataContext only when it is a
    /// ReportingViewModel. Any other value leaves vm as it was.
    /// </summary>
    void ReportingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.DataContext is ServerViewModelLib.Configuration.Reporting.ReportingViewModel)
      {
        if (vm != null)
        {
          vm.OutgoingCallsFilterSettingsInvoked -= vm_OutgoingCallsFilterSettingsInvoked;
          vm.AlarmCallsFilterSettingsInvoked -= vm_AlarmCallsFilterSettingsInvoked;
          vm.CheckingCallsFilterSettingsInvoked -= vm_CheckingCallsFilterSettingsInvoked;
        }
        vm = this.DataContext as ServerViewModelLib.Configuration.Reporting.ReportingViewModel;
        vm.OutgoingCallsFilterSettingsInvoked += new Action<ReportingFilterOutgoingViewModel>(vm_OutgoingCallsFilterSettingsInvoked);
        vm.AlarmCallsFilterSettingsInvoked += new Action<ReportingFilterAlarmViewModel>(vm_AlarmCallsFilterSettingsInvoked);
        vm.CheckingCallsFilterSettingsInvoked += new Action<ReportingFilterCheckingViewModel>(vm_CheckingCallsFilterSettingsInvoked);
      }
    }

    void vm_CheckingCallsFilterSettingsInvoked(ReportingFilterCheckingViewModel obj)
    {
      var wdw = new FilterCheckingCalls() { DataContext = obj, Title = LnApp.AppName, Owner = MainWindow };
      // ShowDialog returns a nullable bool. A cancelled or closed dialog gives false or null, and
      // then SetCheckingCallFilter is not called.
      if (wdw.ShowDialog() == true)
      {
        vm.SetCheckingCallFilter(obj);
      }
    }

    void vm_AlarmCallsFilterSettingsInvoked(ReportingFilterAlarmViewModel obj)
    {
      var wdw = new FilterAlarmCalls() { DataContext = obj, Title = LnApp.AppName, Owner = MainWindow };
      if (wdw.ShowDialog() == true)
      {
        vm.SetAlarmCallFilter(obj);
      }
    }

    void vm_OutgoingCallsFilterSettingsInvoked(ReportingFilterOutgoingViewModel obj)
    {
      var wdw = new FilterOutgoingCallsWindow() { DataContext = obj, Title = LnApp.AppName, Owner = MainWindow };
      if (wdw.ShowDialog() == true)
      {
        vm.SetOutgoingCallFilter(obj);
      }
    }
    #endregion Constructors

    #region Methods (3)

    // Public Methods (1) 

    public void Dispose()
    {
      // DataContext must implement IDisposable, or this cast throws before the handlers are
      // removed.
      if (this.DataContext != null)
      {
        ((IDisposable)this.DataContext).Dispose();

        // vm is still the object that was hooked, so its three handlers are removed even after the
        // view model itself has been disposed.
        if (vm != null)
        {
          vm.OutgoingCallsFilterSettingsInvoked -= new Action<ReportingFilterOutgoingViewModel>(vm_OutgoingCallsFilterSettingsInvoked);
          vm.AlarmCallsFilterSettingsInvoked -= new Action<ReportingFilterAlarmViewModel>(vm_AlarmCallsFilterSettingsInvoked);
          vm.CheckingCallsFilterSettingsInvoked -= new Action<ReportingFilterCheckingViewModel>(vm_CheckingCallsFilterSettingsInvoked);
        }
      }
    }

    // Private Methods (2) 

    private void PasswordBox2N_GotFocus(object sender, RoutedEventArgs e)
    {
      (sender as PasswordBox2N).SelectAll();
    }

    /// <summary>
    /// Like the other password handlers, the first click only focuses an unfocused box and swallows
    /// the click.
    /// </summary>
    private void pwdbox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      var pwd = sender as SharedStyles.PasswordBox2N;
      if (!pwd.IsFocused)
      {
        pwd.Focus();
        e.Handled = true;
      }
    }

    #endregion Methods
  }
}
