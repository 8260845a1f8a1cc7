/*
 * User control for lift group reporting that opens modal filter dialogs when its view model asks
 * for them. The view model raises one event each for outgoing, alarm and checking call filters and
 * passes a filter view model. The matching handler opens the dialog with that object as
 * DataContext and MainWindow as owner, and it applies the filter through the reporting view model
 * only when the dialog returns true. The events are hooked up in the DataContextChanged handler,
 * so a reporting view model assigned later is wired the same way.
 */
namespace ServerViewLib
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using AppLib;
    using ServerViewModelLib;
    using ServerViewModelLib.Configuration.Groups.ViewModels;
    using ServerViewModelLib.Configuration.Reporting;

    /// <summary>
    /// Interaktionslogik für LiftGroupReportingView.xaml
    /// </summary>
    public partial class LiftGroupReportingView : UserControl, IDisposable
    {
        /// <summary>
        /// The main window.
        /// </summary>
        public Window MainWindow { get; set; }

        /// <summary>
        /// Current reporting view model. It is replaced whenever a new one becomes the DataContext,
        /// and the filter handlers use it to apply results.
        /// </summary>
        private LiftGroupReportingViewModel vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="LiftGroupReportingView" /> class.
        /// </summary>
        public LiftGroupReportingView()
        {
            this.InitializeComponent();

            // The handler is attached before the DataContext is set, so the first view model gets
            // its events wired by the same path as any later one.
            this.DataContextChanged += this.LiftGroupReportingView_DataContextChanged;
            this.DataContext = this.vm = new LiftGroupReportingViewModel();
        }

        private void LiftGroupReportingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is LiftGroupReportingViewModel)
            {
                this.vm = this.DataContext as LiftGroupReportingViewModel;
                this.vm.OutgoingCallsFilterSettingsInvoked += this.vm_OutgoingCallsFilterSettingsInvoked;
                this.vm.AlarmCallsFilterSettingsInvoked += this.vm_AlarmCallsFilterSettingsInvoked;
                this.vm.CheckingCallsFilterSettingsInvoked += this.vm_CheckingCallsFilterSettingsInvoked;
            }
        }

        private void vm_CheckingCallsFilterSettingsInvoked(ReportingFilterCheckingViewModel obj)
        {
            var window = new FilterCheckingCalls { DataContext = obj, Title = LnApp.AppName, Owner = this.MainWindow };
            // ShowDialog returns a nullable bool; comparing with true treats both false and null
            // as a cancel.
            var dlgRet = window.ShowDialog();
            if (dlgRet == true)
            {
                this.vm.SetCheckingCallFilter(obj);
            }
        }

        private void vm_AlarmCallsFilterSettingsInvoked(ReportingFilterAlarmViewModel obj)
        {
            // Passing false hides the unknown-caller controls in the alarm filter dialog.
            var window = new FilterAlarmCalls(false) { DataContext = obj, Title = LnApp.AppName, Owner = this.MainWindow };
            var dlgRet = window.ShowDialog();
            if (dlgRet == true)
            {
                this.vm.SetAlarmCallFilter(obj);
            }
        }

        private void vm_OutgoingCallsFilterSettingsInvoked(ReportingFilterOutgoingViewModel obj)
        {
            var window = new FilterOutgoingCallsWindow { DataContext = obj, Title = LnApp.AppName, Owner = this.MainWindow };
            var dlgRet = window.ShowDialog();
            if (dlgRet == true)
            {
                this.vm.SetOutgoingCallFilter(obj);
            }
        }

        public void Dispose()
        {
            if (this.vm != null)
            {
                this.vm.Dispose();
            }

            if (this.DataContext != null)
            {
                ((IDisposable)this.DataContext).Dispose();

                if (this.vm != null)
                {
                    this.vm.OutgoingCallsFilterSettingsInvoked -= this.vm_OutgoingCallsFilterSettingsInvoked;
                    this.vm.AlarmCallsFilterSettingsInvoked -= this.vm_AlarmCallsFilterSettingsInvoked;
                    this.vm.CheckingCallsFilterSettingsInvoked -= this.vm_CheckingCallsFilterSettingsInvoked;
                }
            }
        }
    }
}
