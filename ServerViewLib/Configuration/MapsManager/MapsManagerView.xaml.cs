/*
 * Code-behind for a page that creates a MapsManagerViewModel as its DataContext and disposes it
 * when the page is disposed.
 */
using ServerViewModelLib;
using System;
using System.Windows.Controls;

namespace ServerViewLib.Configuration.MapsManager
{
  /// <summary>
  /// Interaction logic for MapsManagerView.xaml
  /// </summary>
  public partial class MapsManagerView : Page, IDisposable
  {
    private MapsManagerViewModel mmvm;

    public MapsManagerView()
    {
      InitializeComponent();
      DataContext = mmvm = new MapsManagerViewModel();
    }

    public void Dispose()
    {
      if (mmvm != null)
        mmvm.Dispose();
    }
  }
}
