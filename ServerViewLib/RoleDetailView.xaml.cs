/*
 * Hosts the role detail form with a new view model as its data context, kept in a field so Dispose
 * can release it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SharedStyles;
using ServerViewModelLib;

namespace ServerViewLib
{
    public partial class RoleDetailView : UserControl, IDisposable
    {        
        private RoleDetailViewModel rdvm;

        public RoleDetailView()
        {
            this.InitializeComponent();
            this.DataContext = rdvm = new RoleDetailViewModel();
        }

        public void Dispose()
        {
            if (rdvm != null) rdvm.Dispose();
        }
    }
}
