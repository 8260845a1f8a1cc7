/*
 * Page for lift groups that creates its own GroupsViewModel as its DataContext and forwards list
 * selection, search text and create or delete commands to it. A BringItemIntoViewRequest from the
 * default messenger scrolls the group list to the item it carries. Through ICreate and IDelete the
 * page exposes Alt+P and Alt+D as shortcuts, and it passes the main window on to its group detail
 * view. Dispose unregisters from the messenger and disposes both the view model and the detail
 * view.
 */
namespace ServerViewLib
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Messaging;
    using ServerViewLib.Utils;
    using ServerViewModelLib;

    /// <summary>
    /// Interaboji logic for GroupsView.xaml
    /// </summary>
    public partial class GroupsView : Page, IDisposable, ICreate, IDelete
    {
        /// <summary>
        /// Same object as the DataContext, kept typed so the create, delete and dispose calls need
        /// no cast.
        /// </summary>
        private GroupsViewModel gvm;
        private Window _window;

        public GroupsView()
        {
            this.InitializeComponent();
            this.DataContext = this.gvm = new GroupsViewModel();
            // Unregistered again in Dispose.
            Messenger.Default.Register<BringItemIntoViewRequest>(this, this.BringSelectedLiftIntoView);
        }

        private void BringSelectedLiftIntoView(BringItemIntoViewRequest req)
        {
            // A request with a null item is ignored, and the scroll position stays as it is.
            if (req.Message != null)
            {
                this.lbGroups.ScrollIntoView(req.Message);
            }
        }

        /// <summary>
        /// Main window.
        /// </summary>
        public Window MainWindow
        {
            get
            {
                return this._window;
            }

            set
            {
                this._window = value;
                // Setting the main window also hands it to the group detail view, so both use the
                // same window.
                this.vLiftGroupDetail.MainWindow = value;
            }
        }

        private void lbGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectable = (ListBox)sender;
            var dc = (GroupsViewModel)this.DataContext;
            // Only a selection of more than one group switches the view model to its group state
            // view; a single selection or an empty one leaves the state unchanged here.
            if (selectable.SelectedItems.Count > 1)
            {
                dc.SetGroupStateView(true);
            }
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            var dc = (GroupsViewModel)this.DataContext;
            // Every text change re-runs the search with the full current text, including an empty
            // string when the box is cleared.
            dc.Search(tb.Text);
        }

        public void Dispose()
        {
            Messenger.Default.Unregister<BringItemIntoViewRequest>(this, this.BringSelectedLiftIntoView);
            if (this.gvm != null)
            {
                this.gvm.Dispose();
            }

            if (this.vLiftGroupDetail != null)
            {
                this.vLiftGroupDetail.Dispose();
            }
        }

        #region ICreate and IDelete members

        /// <summary>
        /// The view model decides whether create and delete are possible and carries them out; the
        /// page only maps them to shortcuts.
        /// </summary>
        public bool CanExecuteCreate()
        {
            return this.gvm.CanCreateGroup();
        }

        public void ExecuteCreate()
        {
            this.gvm.CreateGroup();
        }

        public string CreateDisplayString
        {
            // This display text must match CreateKey and CreateModifierKeys below, because the
            // three are separate members.
            get { return "ALT+P"; }
        }

        public bool CanExecuteDelete()
        {
            return this.gvm.CanDelete();
        }

        public void ExecuteDelete()
        {
            // Passes null as the argument, so the view model decides what is removed.
            this.gvm.Delete(null);
        }

        public System.Windows.Input.Key CreateKey
        {
            get { return Key.P; }
        }

        public System.Windows.Input.ModifierKeys CreateModifierKeys
        {
            get { return ModifierKeys.Alt; }
        }

        public string DeleteDisplayString
        {
            get { return "ALT+D"; }
        }

        public System.Windows.Input.Key DeleteKey
        {
            get { return Key.D; }
        }

        public System.Windows.Input.ModifierKeys DeleteModifierKeys
        {
            get { return ModifierKeys.Alt; }
        }

        #endregion

        /// <summary>
        /// Runs when the detail view loads and aligns the list selection with the view model's
        /// selected item.
        /// </summary>
        private void LiftGroupDetail_Loaded(object sender, RoutedEventArgs e)
        {
            //// fix for TW-6133: the first selected item (that should be selected in the tree) is deselected if more than one item is available

            if (this.gvm.SelectedItem != null && this.lbGroups.SelectedItems.Count == 2)
            {
                // Setting SelectedItem replaces the two-item selection with the view model's
                // single item.
                this.lbGroups.SelectedItem = this.gvm.SelectedItem;
            }
            else
            {
                // Otherwise the list selection is cleared.
                this.lbGroups.SelectedItems.Clear();
            }
        }
    }
}
