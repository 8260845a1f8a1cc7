/*
 * Shows a notification as a modal window owned by the main window and returns that window's dialog
 * result.
 */
using AppLib.ModalDialogs;
using ServerViewModelLib;
using System.Windows;

namespace ServerViewLib
{
    public class Notifications
    {
        public static bool? UserNotification(string message, string caption, NotificationType notificationType)
        {
            // Confirm and Information each get their own window; any other type falls through to
            // the error window.
            if (notificationType == NotificationType.Confirm)
            {
                ConfirmWindow cw = new ConfirmWindow();
                return cw.ShowDialog(Application.Current.MainWindow, caption, message, null);
            }
            else if (notificationType == NotificationType.Information)
            {
                InformationWindow iw = new InformationWindow();
                return iw.ShowDialog(Application.Current.MainWindow, caption, message, null);
            }
            else
            {
                ErrorWindow ew = new ErrorWindow();
                // The last argument is null here, where the group dialogs pass a solution text.
                return ew.ShowDialog(Application.Current.MainWindow, caption, message, null);
            }
        }
    }
}
