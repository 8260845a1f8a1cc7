/*
 * Picks a DataTemplate for an ImportGroupItem by its ImportedType, looking the named template up
 * through FindResource on the container, so the container's resource scope is searched.
 */
using System.Windows;
using System.Windows.Controls;
using ServerViewModelLib;

namespace ServerViewLib
{
    public class ImportTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            ImportGroupItem importItem = item as ImportGroupItem;

            if (element != null && importItem != null)
            {
                if (importItem.ImportedType == ImportedType.Lifts)
                    return element.FindResource("liftGroupTemplate") as DataTemplate;
                else if (importItem.ImportedType == ImportedType.Users)
                    return element.FindResource("userGroupTemplate") as DataTemplate;
            }

            // Non-FrameworkElement containers, other item types and any other ImportedType value
            // end here.
            return null;
        }
    }
}
