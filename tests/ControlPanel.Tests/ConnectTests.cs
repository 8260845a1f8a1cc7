/*
 * Checks the connect screen end to end against an in-process test host. A view model is built over
 * two file-backed repositories in a temporary folder and logs in with host, port, user and
 * password. After logout, a freshly built screen over the same folder must show the last host,
 * port and user. The test relies on this order: build the screen, log in, remove the events,
 * disconnect, save, then build the second screen.
 */
using System;
using System.IO;
using System.Threading;
using AppLib;
using AppLib.Connect;
using pclibCS.Protocol;
using Xunit;

namespace ControlPanel.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void TheConnectScreenLogsInAndKeepsTheLastConnection()
        {
            var folder = Path.Combine(Path.GetTempPath(), "connect-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // The default port 7008 is checked on the fresh screen before the test points the
            // screen at the test host's own port.
            var main = new LnMain(new DpProtocol()) { DefaultHostPort = 7008, RemoteHostSupportedDescription = "SERVER", LocalClientDescription = "CONTROL_PANEL" };
            // Each Screen call reassigns both repositories, so the saves below write the ones the
            // first screen loaded.
            ConnectRepository repository = null;
            ConnectTcpRepository tcpRepository = null;
            // The connect screen as the main window sets it up: the view model, then the
            // repositories loaded from their files.
            ConnectViewModel Screen()
            {
                repository = new ConnectRepository(Path.Combine(folder, "connect.config"));
                tcpRepository = new ConnectTcpRepository(Path.Combine(folder, "connectTcp.config"));
                var screen = new ConnectViewModel(null, main, repository, tcpRepository, null, null);
                // Loading happens after the view model is built. The test relies on this, since a
                // second screen over the same folder must show what the first one saved.
                tcpRepository.LoadFromFile();
                repository.LoadFromFile();
                return screen;
            }

            try
            {
                using (var host = new TestHost())
                using (var ready = new ManualResetEventSlim())
                {
                    var model = Screen();
                    Assert.Equal(7008, model.Port);
                    string passwordShown = null;
                    model.PasswordChanged += password => passwordShown = password;
                    model.SetEvents();
                    // Only the Ready state releases the wait. Any other completion leaves the
                    // 15000 ms wait below to fail.
                    main.ConnectingCompleted += (state, error) => { if (state == LnMain.MainState.Ready) ready.Set(); };

                    model.Host = "127.0.0.1";
                    model.Port = host.Host.Port;
                    model.User = "admin";
                    model.SetPassword("admin");
                    // The command only starts the login, so the test blocks on the Ready event
                    // rather than on the call.
                    model.ConnectCmd.Execute(null);
                    Assert.True(ready.Wait(15000), "logging in did not reach Ready");
                    // Logged in, the main window leaves the screen, which forgets the password and
                    // clears it in the view.
                    model.DisposeEvents();
                    Assert.Equal(string.Empty, passwordShown);
                    main.Disconnect();
                    // Saving comes after disconnecting, and the second Screen call reads these
                    // files back for the host, port and user assert.
                    tcpRepository.SaveToFile();
                    repository.SaveToFile();

                    var again = Screen();
                    Assert.Equal(("127.0.0.1", host.Host.Port, "admin"), (again.Host, again.Port, again.User));
                }
            }
            finally
            {
                // Recursive delete in finally removes the temporary folder even when an assert
                // fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
