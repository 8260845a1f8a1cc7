/*
 * Holds the main window's settings object and two connection repositories. The window settings are
 * loaded from the file given at construction and written back to it on Dispose. The two connection
 * repositories each read a fixed config file under the program's configuration folder, and those
 * paths are built once in the static constructor.
 */
using System;
using AppLib;
using AppLib.Connect;
using AppLib.Settings;
using ServerViewLib.Utils;

namespace ControlPanel
{
  public class MainWindowRepository : IDisposable
  {
    #region Members
    private MainWindow _MainWindow;
    private ConnectRepository _connectRepository;
    private ConnectTcpRepository _connectTcpRepository;
    private string _fileName;

    private static readonly string _connectTcpRepositoryFileName;
    private static readonly string _connectRepositoryFileName;
    #endregion Members

    #region Properties
    public MainWindow MainWindow
    {
      get { return _MainWindow; }
    }
    public ConnectRepository ConnectRepository
    {
      get { return _connectRepository; }
    }
    public ConnectTcpRepository ConnectTcpRepository
    {
      get { return _connectTcpRepository; }
    }
    #endregion Properties

    #region Methods
    static MainWindowRepository()
    {
      _connectTcpRepositoryFileName =
        System.IO.Path.Combine
        (
        CommonSettings.ProgramConfigCompanyAndProductAndAppPath,
        "connectTcp.config"
        );

      _connectRepositoryFileName =
        System.IO.Path.Combine
        (
        CommonSettings.ProgramConfigCompanyAndProductAndAppPath,
        "connect.config"
        );
    }

    /// <summary>
    /// An empty name is rejected with ArgumentNullException, just like null. The MainWindow
    /// instance is created before LoadFromFile because that method hands the field to the
    /// deserializer by ref.
    /// </summary>
    public MainWindowRepository(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentNullException("fileName");
      }

      _fileName = fileName;

      _MainWindow = new MainWindow();
      LoadFromFile(_fileName);

      _connectTcpRepository = new ConnectTcpRepository(_connectTcpRepositoryFileName);
      _connectRepository = new ConnectRepository(_connectRepositoryFileName);
    }

    public bool SaveToFile(string fileName)
    {
      return Serializer.Serialize<MainWindow>(_fileName, _MainWindow);
    }

    public bool LoadFromFile(string fileName)
    {
      return Serializer.Deserialize<MainWindow>(_fileName, ref _MainWindow);
    }

    /// <summary>
    /// Writes the settings back to the file they were loaded from. The bool returned by SaveToFile
    /// is not used.
    /// </summary>
    public void Dispose()
    {
      SaveToFile(_fileName);
    }
    #endregion Methods
  }
}
