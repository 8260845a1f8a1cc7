/*
 * Edit window for a clip that closes itself when a ClipResponse arrives on the default MVVM Light
 * messenger, or when Cancel is pressed. It registers for that message in the constructor and
 * unregisters in its Closing handler, so a closed window stops receiving responses.
 */
namespace ServerViewLib
{
    using System.Windows;
    using System.Windows.Controls;
    using GalaSoft.MvvmLight.Messaging;
    using ServerViewModelLib;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for ClipEditView.xaml
    /// </summary>
    public partial class ClipEditView : Window
    {
        public ClipEditView()
        {
            this.InitializeComponent();
            Closing += this.ClipEditView_Closing;
            // Any ClipResponse sent through the default messenger closes this window, whatever the
            // message holds.
            Messenger.Default.Register<ClipResponse>(this, this.Close);
        }

        private void ClipEditView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<ClipResponse>(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Close(ClipResponse resp)
        {
            this.Close();
        }

        private void RadComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            var radComboBox = sender as RadComboBox;
            // Looks up the editable text part inside the combo box template so that keyboard focus
            // lands in the text field as soon as the combo loads.
            var comboTextBox = radComboBox.Template.FindName("PART_EditableTextBox", radComboBox) as TextBox;
            comboTextBox.Focus();
        }
    }
}
