/*
 * Page listing lifts beside a LiftDetailView and sharing that control's view model to show the
 * lift selected in the list. The constructor registers five MVVM Light messenger handlers. They
 * open modal dialogs owned by the main window for import, the import report, clip editing and
 * error solving, or scroll a lift into view, and Dispose unregisters the same five before
 * disposing both view models. Ctrl and Shift tracking decides how multiple selection behaves. The
 * create, delete, import, export and reset-filter interfaces delegate to the list view model or
 * the detail view and supply Alt-key shortcuts.
 */
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib.Model;
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStyles.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ServerViewLib
{
    public partial class LiftsView : Page, IDisposable, IResetFilter, IExport, ICreate, IDelete, IImport
    {        
        /// <summary>
        /// Assigned only through the VM setter; the import handler and the interface methods call
        /// it, so VM must be set before they run.
        /// </summary>
        LiftsViewModel vm;
        LiftDetailViewModel ldvm;

        /// <summary>
        /// Set by a Ctrl or Shift key-down and cleared by any key-up in the list, including other
        /// keys.
        /// </summary>
        bool ctrlDown;

        public LiftsViewModel VM
        {
            get { return DataContext as LiftsViewModel; }
            set { DataContext = vm = value; }
        }

        public LiftsView()
        {
            InitializeComponent();

            // LiftDetailView builds its view model in its constructor, so this is the same
            // instance the detail control displays and later disposes.
            this.ldvm = (LiftDetailViewModel)vLiftDetail.DataContext;
            // Messenger holds this page as recipient until Dispose unregisters each of these
            // types.
            Messenger.Default.Register<ServerViewModelLib.BringItemIntoViewRequest>(this, BringSelectedLiftIntoView);
            Messenger.Default.Register<ServerViewModelLib.ClipRequest>(this, ClipReq);
            Messenger.Default.Register<ServerViewModelLib.SolveErrorRequest>(this, SolveErrorRequest);            
            Messenger.Default.Register<ServerViewModelLib.ShowLiftsImportReportRequest>(this, ShowImportReportWindow);
            Messenger.Default.Register<ServerViewModelLib.ImportLiftRequest>(this, ImportLiftReq);

            this.lbLifts.KeyDown += new KeyEventHandler(lbLifts_KeyDown);
            this.lbLifts.KeyUp += new KeyEventHandler(lbLifts_KeyUp);
        }

        void lbLifts_KeyUp(object sender, KeyEventArgs e)
        {
            ctrlDown = false;
        }

        void lbLifts_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.RightCtrl || e.Key == Key.LeftCtrl || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                ctrlDown = true;
            }
        }

        void ImportLiftReq(ImportLiftRequest req)
        {
            ImportGroupsSelectionWindow win = new ImportGroupsSelectionWindow(ImportedType.Lifts, req.NumberOfLines);
            win.Owner = Application.Current.MainWindow;
            bool? res = win.ShowDialog();
            // On OK, the request's stream is imported into the Group of each group chosen in the
            // dialog; cancelling imports nothing.
            if (res.Value)
            {
                vm.Import(req.Stream, win.SelectedGroups.Select(x => x.Group));
            }
        }

        void ShowImportReportWindow(ShowLiftsImportReportRequest req)
        {
            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the sending thread
            // until it closes; focus then returns to the main window.
            this.Dispatcher.Invoke(() =>
            {
                ImportReportWindow w = new ImportReportWindow();
                w.SetData(req.Data, req.NumberOfAllRecords);
                w.Owner = Application.Current.MainWindow;
                w.ShowDialog();
                w.Owner.Focus();
            });
        }

        #region MessengerMethods
        void ClipReq(ClipRequest req)
        {
            ClipEditView cw = new ClipEditView();
            cw.DataContext = new ClipEditViewModel(req.Data);
            cw.Owner = Application.Current.MainWindow;

            ClipEditViewModel vm = (ClipEditViewModel)cw.DataContext;
            // EDIT copies the current telephone number string and entity into the dialog's view
            // model, CREATE only sets the request type, and any other type opens the dialog with
            // neither.
            if (req.Message == ClipMessageType.EDIT)
            {
                vm.ReqType = ClipMessageType.EDIT;
                vm.LiftTelNumString = req.Data.TelNum.TelNum;
                vm.LastLiftTelNumber = req.Data.TelNum.LiftTelNumEntity;
            }
            else if (req.Message == ClipMessageType.CREATE)
            {
                vm.ReqType = ClipMessageType.CREATE;
            }
            
            cw.ShowDialog();

        }

        private void BringSelectedLiftIntoView(BringItemIntoViewRequest req)
        {
            // Queued at ApplicationIdle, after pending layout and rendering, and run
            // synchronously; if no container exists for the item after scrolling, it is scrolled
            // to but neither selected nor focused.
            this.Dispatcher.Invoke(() =>
            {
                if (req.Message != null)
                {
                    lbLifts.ScrollIntoView(req.Message);
                    ListBoxItem containerItem = lbLifts.ItemContainerGenerator.ContainerFromItem(req.Message) as ListBoxItem;
                    if (containerItem != null)
                    {
                        containerItem.IsSelected = req.SelectItem;
                        containerItem.Focus();
                    }
                }

            }, DispatcherPriority.ApplicationIdle);
        }
        #endregion

        private void lbLifts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            LiftsViewModel vm = (LiftsViewModel)this.DataContext;
            // SelectedItem is null when nothing is selected, which clears the detail; with several
            // lifts selected it is the first of them.
            ldvm.Lift = listBox.SelectedItem as Lift;
            // The detail shows the selected lift; past that, a change that leaves one item or none
            // selected is not handled here.
            if (listBox.SelectedItems.Count > 1)
            {
                // Example: with two lifts selected and no modifier held, a change that adds
                // exactly one lift and removes none deselects that added lift again; with Ctrl or
                // Shift held, or any other change, the view model switches to its state view.
                if (ctrlDown || e.AddedItems.Count != 1 || e.RemovedItems.Count != 0)
                {
                    vm.SetLiftStateView(true);
                }
                else
                {
                    ListBoxItem containerItem = lbLifts.ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as ListBoxItem;
                    if (containerItem != null)
                        containerItem.IsSelected = false;
                }
            }

            // Makes WPF re-query CanExecute so toolbar commands reflect the new selection.
            CommandManager.InvalidateRequerySuggested();
        }

        void SolveErrorRequest(SolveErrorRequest message)
        {
            SolveErrorWindow dw = new SolveErrorWindow();
            dw.Owner = Application.Current.MainWindow;
            var res = dw.ShowDialog();
            // Only an OK result sends a response, pairing the request's data with the note typed
            // in the dialog.
            if (res == true)
            {
                Messenger.Default.Send(new SolverErrorResponse { Data = message.Data, Note = dw.textBox1.Text });
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Messenger.Default.Unregister<ServerViewModelLib.BringItemIntoViewRequest>(this, BringSelectedLiftIntoView);
            Messenger.Default.Unregister<ServerViewModelLib.ClipRequest>(this, ClipReq);
            Messenger.Default.Unregister<ServerViewModelLib.ShowLiftsImportReportRequest>(this, ShowImportReportWindow);
            Messenger.Default.Unregister<ServerViewModelLib.ImportLiftRequest>(this, ImportLiftReq);
            Messenger.Default.Unregister<ServerViewModelLib.SolveErrorRequest>(this, SolveErrorRequest);

            if (vm != null)
                vm.Dispose();
            
            // Disposing vLiftDetail also disposes the shared ldvm, so that instance is not
            // disposed here separately.
            if (vLiftDetail != null)
                vLiftDetail.Dispose();
        }

        #endregion

        #region IResetFilter Members

        public void ResetFilter()
        {
            // Clears only the detail view's call, alarm or error grid filter for the tab shown.
            vLiftDetail.ResetFilter();
        }

        #endregion

        #region IExport Members

        public bool CanExecuteExport()
        {
            // Indexes 2, 3 and 4 are the callGrid, alarmGrid and errorGrid tabs in LiftDetailView; they
            // export the calls while a lift is shown. Reordering those tabs changes which export runs.
            if (ldvm.IsCheckingCallsSelected || ldvm.IsAlarmCallsSelected || ldvm.IsErrorCallsSelected)
                return (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportCalls);
            else
                return vm.CanExport();
        }

        public void ExecuteExport()
        {
            // Uses the same test as CanExecuteExport: a calls tab exports from the detail view,
            // otherwise the lift list exports.
            if (ldvm.IsCheckingCallsSelected || ldvm.IsAlarmCallsSelected || ldvm.IsErrorCallsSelected)
                vLiftDetail.ExportCalls();
            else
                vm.Export(null);
        }
        #endregion

        #region ICreate Members

        public bool CanExecuteCreate()
        {
            // Create, delete and import are decided entirely by the list view model.
            return vm.CanCreateLift();
        }

        public void ExecuteCreate()
        {
            vm.CreateLift();
        }

        #endregion

        #region IDelete Members

        public bool CanExecuteDelete()
        {
            return vm.CanDelete();
        }

        public void ExecuteDelete()
        {
            vm.Delete(null);
        }

        #endregion

        #region IImport Members

        public bool CanExecuteImport()
        {
            return vm.CanImport();
        }

        public void ExecuteImport()
        {
            vm.Import();
        }

        #endregion

        #region IResetFilter Members
        /// <summary>
        /// Each display string must name the same key and modifier as the two properties beside it.
        /// </summary>
        public string ResetFilterDisplayString { get { return "ALT+R"; } }
        public Key ResetFilterKey { get { return Key.R; } }
        public ModifierKeys ResetFilterModifierKeys { get { return ModifierKeys.Alt; } }
        #endregion

        #region IExport Members
        public string ExportDisplayString { get { return "ALT+E"; } }
        public Key ExportKey { get { return Key.E; } }
        public ModifierKeys ExportModifierKeys { get { return ModifierKeys.Alt; } }
        #endregion

        #region ICreate Members
        public string CreateDisplayString { get { return "ALT+I"; ; } }
        public Key CreateKey { get { return Key.I; } }
        public ModifierKeys CreateModifierKeys { get { return ModifierKeys.Alt; } }
        #endregion

        #region IDelete Members
        public string DeleteDisplayString { get { return "ALT+D"; } }
        public Key DeleteKey { get { return Key.D; } }
        public ModifierKeys DeleteModifierKeys { get { return ModifierKeys.Alt; } }
        #endregion

        #region IImport Members
        public string ImportDisplayString { get { return "ALT+M"; } }
        public Key ImportKey { get { return Key.M; } }
        public ModifierKeys ImportModifierKeys { get { return ModifierKeys.Alt; } }
        #endregion

        // Pregled svih dizala. Ovdje se de-selektuje prvi element iza selektovanja child elementa
        // (da se dugme ne moze koristiti kao default id je prvi element)
        private void LiftDetail_Loaded(object sender, RoutedEventArgs e)
        {
            // With a view-model selection and exactly two selected items, that item becomes the
            // sole selection; the clear below then empties the selection in every case, and when
            // anything was selected SelectionChanged sets the detail's Lift to null.
            if (vm.SelectedItem != null && lbLifts.SelectedItems.Count == 2)
            {
                lbLifts.SelectedItem = vm.SelectedItem;
            }

            //ovo zadnje je za poistovjecivanje selekcije u oba
            lbLifts.SelectedItems.Clear();
        }
    }
}
