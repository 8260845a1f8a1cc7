/*
 * Hosts a page as its Content and turns that page's own shortcut keys into routed commands. When
 * the window loads, it checks the page for IExport and IResetFilter and binds each key gesture it
 * finds to the matching static command. The CanExecute handlers enable a command only when the
 * page implements the matching interface, and for export only when the page also agrees. The
 * Executed handlers pass the call on to the page. Access keys are dropped unless Alt is held or
 * Enter is pressed.
 */
using AppLib.Connect;
using ServerViewLib.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ControlPanel
{
    public partial class PinView
    {
        public static readonly RoutedUICommand ExportCommand      = new RoutedUICommand("ExportCommand",      "ExportCommand",      typeof(PinView));
        public static readonly RoutedUICommand ResetFilterCommand = new RoutedUICommand("ResetFilterCommand", "ResetFilterCommand", typeof(PinView));

        public PinView()
        {
            InitializeComponent();
        }

        private void SetInputBindings(object item)
        {
            var page = item as Page;
            // A non-null Content that is not a Page passes this check, but page is then null, so
            // the bindings are only cleared.
            if (item == null)
            {
                return;
            }
            // Clearing first means a repeated call replaces the bindings and does not stack
            // duplicates.
            InputBindings.Clear();

            if (page is IExport export)
            {
                InputBindings.Add(new KeyBinding(ExportCommand, new KeyGesture(export.ExportKey, export.ExportModifierKeys)));
            }
            if (page is IResetFilter reset)
            {
                InputBindings.Add(new KeyBinding(ResetFilterCommand, new KeyGesture(reset.ResetFilterKey,reset.ResetFilterModifierKeys)));
            }
        }

        private void ResetFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (Content as IResetFilter).ResetFilter();
        }

        private void ResetFilterCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Because this returns false whenever the content lacks IResetFilter, the cast in
            // ResetFilterExecuted is only reached for a matching page.
            e.CanExecute = Content is IResetFilter;
        }

        private void ExportCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if(Content is IExport export)
            {
                e.CanExecute = export.CanExecuteExport();
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ExportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (Content as IExport).ExecuteExport();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetInputBindings(Content);
        }

        private void Window_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt || e.Key == "\r")
            {
                return;
            }

            // Clearing the target and marking the event handled stops a bare letter from firing a
            // mnemonic, while Alt combinations and Enter still pass through.
            e.Target = null;
            e.Handled = true;
        }
    }
}
