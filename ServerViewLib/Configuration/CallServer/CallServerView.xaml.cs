/*
 * Code-behind for a WPF page that creates its own CallServerViewModel, uses it as the DataContext
 * and disposes it in Dispose. Whenever the view model reports a LocalPort change, the page shows
 * SipPort for a nonzero port and SipAutomatic for zero. The password box is focused and fully
 * selected on the first click.
 */
using AppLib;
using ServerViewModelLib;
using SharedStrings;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ServerViewLib.Configuration.CallServer
{
  /// <summary>
  /// Interaction logic for CallServerView.xaml
  /// </summary>
  public partial class CallServerView : Page, IDisposable
  {
    #region Fields (1)

    private CallServerViewModel csvm;

    #endregion Fields

    #region Constructors (1)

    public CallServerView()
    {
      InitializeComponent();

      // A fresh NumberFormatInfo has "," as its group separator, so clearing it makes a value such
      // as 5060 show as 5060 rather than 5,060.
      SipNu.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
      SipNu.NumberFormatInfo.NumberGroupSeparator = "";

      passwordBox.GotFocus += new RoutedEventHandler(passwordBox_GotFocus);
      passwordBox.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(passwordBox_PreviewMouseLeftButtonDown);

      DataContext = csvm = new CallServerViewModel();
      csvm.PropertyChanged += new PropertyChangedEventHandler(csvm_PropertyChanged);
    }

    void csvm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Visibility follows only this notification, so until LocalPort first changes the two
      // controls keep the state set in markup.
      if(e.PropertyName == "LocalPort")
      {
        SetVisibility(csvm.LocalPort != 0);
      }
    }

    /// <summary>
    /// The first click on an unfocused box only focuses it and is marked handled, so that click
    /// goes no further. Clicks on a box that already has focus pass through as usual.
    /// </summary>
    void passwordBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var pwd = sender as SharedStyles.PasswordBox2N;
      if (!pwd.IsFocused)
      {
        pwd.Focus();
        e.Handled = true;
      }
    }

    void passwordBox_GotFocus(object sender, RoutedEventArgs e)
    {
      (sender as SharedStyles.PasswordBox2N).SelectAll();
    }

    #endregion Constructors

    #region Methods (2)

    // Public Methods (1) 

    public void Dispose()
    {
      if(csvm != null)
        csvm.Dispose();
    }

    // Private Methods (1) 

    private void SetVisibility(bool vis)
    {
      // For example, LocalPort 5070 shows SipPort and hides SipAutomatic, while LocalPort 0 does
      // the reverse.
      if(vis)
      {
        SipAutomatic.Visibility = Visibility.Collapsed;
        SipPort.Visibility = Visibility.Visible;
      }
      else
      {
        SipAutomatic.Visibility = Visibility.Visible;
        SipPort.Visibility = Visibility.Collapsed;
      }
    }

    #endregion Methods
  }
}
