/*
 * Markup Reference whose content sets Name. At design time it yields null instead of resolving the
 * name, and at run time it resolves the name as the base class does.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace ServerViewLib
{
    [ContentPropertyAttribute("Name")]
    public class Reference : System.Windows.Markup.Reference
    {
        /// <summary>
        /// A shared, unattached DependencyObject used only to ask whether the code is running in
        /// design mode.
        /// </summary>
        private static DependencyObject _dependencyObject = new DependencyObject();

        public Reference() { }

        public Reference(string name) : base(name) { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (DesignerProperties.GetIsInDesignMode(_dependencyObject))
                return null;

            return (base.ProvideValue(serviceProvider));
        }
    }
}
