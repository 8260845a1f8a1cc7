/*
 * Code-behind for a roles page that creates a RolesViewModel as its DataContext and forwards the
 * create and delete commands and their Alt shortcuts to it. Multi-selection in the list switches
 * the view model into a multi-role state. Dispose releases both the view model and the roleView
 * element.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ServerViewModelLib;

namespace ServerViewLib
{
	/// <summary>
	/// Interaction logic for RolesView.xaml
	/// </summary>
	public partial class RolesView : Page, IDisposable, Utils.ICreate, Utils.IDelete
	{
		#region Fields

		/// <summary>
		/// The same instance that is set as DataContext; the command members and Dispose call it.
		/// </summary>
		private RolesViewModel vm;

		#endregion

		public RolesView()
		{
			InitializeComponent();
			this.DataContext = vm = new ServerViewModelLib.RolesViewModel();
		}

		private void lbRoles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var lb = (ListBox)sender;
			RolesViewModel vm = (RolesViewModel)this.DataContext;

			if (lb.SelectedItems.Count > 1)
			{
				// Only ever called with true here; narrowing back to one item does not reset the
				// state in this handler.
				vm.SetRoleStateView(true);
			}
		}

		public void Dispose()
		{
			if (vm != null)
				vm.Dispose();
			if (roleView != null)
				roleView.Dispose();
		}

		#region ICreate,IDelete
		public bool CanExecuteCreate()
			=> true;

		public void ExecuteCreate()
			=> vm.CreateRole();

		public bool CanExecuteDelete()
			=> vm.CanDelete();

		public void ExecuteDelete()
			=> vm.Delete(null);


		public string CreateDisplayString { get { return "ALT+O"; } }

		public Key CreateKey { get { return Key.O; } }

		public ModifierKeys CreateModifierKeys { get { return ModifierKeys.Alt; } }

		public string DeleteDisplayString { get { return "ALT+D"; } }

		public Key DeleteKey { get { return Key.D; } }

		public ModifierKeys DeleteModifierKeys { get { return ModifierKeys.Alt; } }

		#endregion
		private void RoleDetail_Loaded(object sender, RoutedEventArgs e)
		{
			// With exactly two roles selected, the view model's SelectedItem becomes the
			// selection; SelectedItems is then cleared whatever the count.
			if (vm.SelectedItem != null && this.lbRoles.SelectedItems.Count == 2)
			{
				lbRoles.SelectedItem = vm.SelectedItem;
			}
			lbRoles.SelectedItems.Clear();
		}
	}
}
