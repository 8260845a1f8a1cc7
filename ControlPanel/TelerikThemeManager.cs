/*
 * Selects the Windows8 theme for all Telerik controls as soon as it is constructed.
 */
namespace ControlPanel
{
   public class TelerikThemeManager 
    {
        public TelerikThemeManager()
        {
            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.Windows8Theme();
        }
    }
}
