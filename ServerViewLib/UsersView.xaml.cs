/*
 * Code-behind for the users page, which creates a UsersViewModel as its DataContext. It answers
 * view-model requests sent through the MvvmLight Messenger by opening dialogs (group choice for
 * import, group assignment for users, import report) or by bringing an item into view. Dispose
 * undoes the constructor's four registrations and disposes the view model and the userDetail
 * element. Create, delete, export and import commands and their Alt shortcuts are forwarded to the
 * view model.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

using ServerViewModelLib;
using serverModelLib.Model;
using System.Linq;

namespace ServerViewLib
{
	/// <summary>
	/// Interaction logic for UsersView.xaml
	/// </summary>
	public partial class UsersView : Page, IDisposable, Utils.ICreate, Utils.IDelete, Utils.IExport, Utils.IImport
	{
		#region Fields

		private UsersViewModel vm;

		#endregion

		public UsersView()
		{
			InitializeComponent();
			this.DataContext = vm = new UsersViewModel();
			((UserDetailViewModel)this.userDetail.DataContext).InitializeEventSystem();

			// Registrations are keyed on this page so that Dispose can remove exactly these four
			// handlers.
			Messenger.Default.Register<BringItemIntoViewRequest>(this, BringSelectedLiftIntoView);
			Messenger.Default.Register<ShowUsersImportReportRequest>(this, ShowImportReportWindow);
			Messenger.Default.Register<CreateUserRequest>(this, CreateUserReq);
			Messenger.Default.Register<ImportUserRequest>(this, ImportUserReq);
		}

		private void ImportUserReq(ImportUserRequest req)
		{
			var importSelectionWindow = new ImportGroupsSelectionWindow(ImportedType.Users, req.NumberOfLines);
			importSelectionWindow.Owner = Application.Current.MainWindow;
			// Only a true dialog result imports the request's stream into the groups chosen in the
			// window.
			if (importSelectionWindow.ShowDialog().Value)
			{
				vm.Import(req.Stream, importSelectionWindow.SelectedGroups.Select(x => x.Group));
			}
		}

		private void CreateUserReq(CreateUserRequest req)
		{
			var w = new GroupsForUserView();
			w.Owner = Application.Current.MainWindow;
			w.User = req.User;

			// For an existing user (req.User set), confirming only sends a CreateUserResponse;
			// with no user, a new one is created in the checked groups.
			if (w.ShowDialog().Value)
			{
				if (req.User != null)
				{
					Messenger.Default.Send(new CreateUserResponse());
					return;
				}

				var vm = (GroupsForUserViewModel)w.DataContext;
				this.vm.CreateNewUser(vm.Groups.Where(x => x.IsChecked).Select(x => x.Group));
			}
		}

		private void ShowImportReportWindow(ShowUsersImportReportRequest req)
		{
			// Dispatcher.Invoke runs the window work on the page's UI thread even when the request
			// is sent from elsewhere. The dialog is modal, and focus returns to the main window
			// once it closes.
			this.Dispatcher.Invoke(() =>
			{
				var importedReportWindow = new ImportReportWindow();
				importedReportWindow.SetData(req.Data, req.NumberOfAllRecords);
				importedReportWindow.Owner = Application.Current.MainWindow;
				importedReportWindow.ShowDialog();
				importedReportWindow.Owner.Focus();
			});
		}

		private void BringSelectedLiftIntoView(BringItemIntoViewRequest req)
		{
			// ApplicationIdle priority runs this after higher-priority work such as layout. If no
			// ListBoxItem container is found for the item, selection and focus are skipped.
			this.Dispatcher.Invoke(() =>
			{
				if (req.Message != null)
				{
					this.rtvGroupsAndUsers.ScrollIntoView(req.Message);
					var element = this.rtvGroupsAndUsers.ItemContainerGenerator.ContainerFromItem(req.Message) as ListBoxItem;
					
					if (element != null)
					{
						// SelectItem decides whether the item ends up selected or deselected; it
						// is focused either way.
						element.IsSelected = req.SelectItem;
						element.Focus();
					}
				}
			}, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
		}

		private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
			=> ((UsersViewModel)this.DataContext).Search(((TextBox)sender).Text);

		private void rtvGroupsAndUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var lb = (ListBox)sender;
			UsersViewModel vm = (UsersViewModel)this.DataContext;

			// Selecting more than one entry switches the view model to its multi-user state;
			// nothing here switches it back.
			if (lb.SelectedItems.Count > 1)
			{
				vm.SetUserStateView(true);
			}
		}

		public void Dispose()
		{
			// These must match the constructor registrations so the Messenger stops calling into a
			// disposed page.
			Messenger.Default.Unregister<BringItemIntoViewRequest>(this, BringSelectedLiftIntoView);
			Messenger.Default.Unregister<ShowUsersImportReportRequest>(this, ShowImportReportWindow);
			Messenger.Default.Unregister<CreateUserRequest>(this, CreateUserReq);
			Messenger.Default.Unregister<ImportUserRequest>(this, ImportUserReq);

			if (vm != null)
				vm.Dispose();
			if (userDetail != null)
				userDetail.Dispose();
		}

		#region ICreate,IDelete,IExport
		public bool CanExecuteCreate()
			=> true;

		public void ExecuteCreate()
			=> vm.CreateUser();

		public bool CanExecuteDelete()
			=> vm.CanDelete();

		public void ExecuteDelete()
			=> vm.Delete(null);

		public bool CanExecuteExport()
			=> vm.CanExport();

		public void ExecuteExport()
			=> vm.Export(null);

		public bool CanExecuteImport()
			=> vm.CanImport();

		public void ExecuteImport()
			=> vm.Import();	


		public string CreateDisplayString { get { return "ALT+U"; } }

		public Key CreateKey { get { return Key.U; } }

		public ModifierKeys CreateModifierKeys { get { return ModifierKeys.Alt; } }

		public string DeleteDisplayString { get { return "ALT+D"; } }

		public Key DeleteKey { get { return Key.D; } }

		public ModifierKeys DeleteModifierKeys { get { return ModifierKeys.Alt; } }

		public string ExportDisplayString { get { return "ALT+E"; } }

		public Key ExportKey { get { return Key.E; } }

		public ModifierKeys ExportModifierKeys { get { return ModifierKeys.Alt; } }

		public string ImportDisplayString { get { return "ALT+M"; } }

		public Key ImportKey { get { return Key.M; } }

		public ModifierKeys ImportModifierKeys { get { return ModifierKeys.Alt; } }
		#endregion

		private void UserDetail_Loaded(object sender, RoutedEventArgs e)
		{
			// With exactly two entries selected, the view model's SelectedItem becomes the
			// selection; SelectedItems is then cleared regardless of the count.
			if (vm.SelectedItem != null && this.rtvGroupsAndUsers.SelectedItems.Count == 2)
			{
				rtvGroupsAndUsers.SelectedItem = vm.SelectedItem;
			}
			rtvGroupsAndUsers.SelectedItems.Clear();
		}
	}
}
