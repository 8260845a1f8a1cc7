using System.Linq;
using System.Threading;
using AppLib;
using serverModelLib.Model;
using Xunit;

namespace ControlPanel.Tests
{
    public class ServerConnectionTests
    {
        [Fact]
        public void ConnectsLogsInAndEndsAsTheMainWindowExpects()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                Assert.Equal(LnMain.MainState.Ready, client.LastState);
                Assert.True(client.Main.IsConnected);

                var byUser = 0;
                var connectedInHandler = false;
                client.Main.DisconnectedByUser += () => { byUser++; connectedInHandler = client.Main.IsConnected; };
                var protocolEnded = false;
                client.Protocol.Disconnected += _ => protocolEnded = true;
                // The handler still sees the session, so the main window saves the layout there;
                // disconnected in the turn Disconnect returns, so Exit after logout doesn't ask again.
                Assert.False(client.Ui.Run(() => { client.Main.Disconnect(); return client.Main.IsConnected; }));
                Assert.True(connectedInHandler);
                // The connection's own end, which comes later, raises nothing more.
                client.Ui.WaitFor(() => protocolEnded);
                Assert.Equal(1, byUser);

                // A wrong password stops at the login with the host's text, which the main window
                // shows as a plain authorisation error.
                Assert.Equal(LnMain.MainState.Authenticated, client.Connect(host.Host.Port, "admin", "wrong"));
                Assert.NotEqual(SharedStrings.Resources.AuthorizationHostError, client.LastError);

                // A host that is not a server is refused with the text the main window looks for.
                host.Host.Description = "CENTRAL_UNIT";
                Assert.Equal(LnMain.MainState.Authenticated, client.Connect(host.Host.Port, "admin", "admin"));
                Assert.Equal(SharedStrings.Resources.AuthorizationHostError, client.LastError);

                host.Host.Description = "SERVER";
                host.Host.ProtocolVersion = 2;
                Assert.Equal(LnMain.MainState.ProtocolVersionNotMatch, client.Connect(host.Host.Port, "admin", "admin"));

                var port = host.Host.Port;
                host.Dispose();
                Assert.Equal(LnMain.MainState.Disconnected, client.Connect(port, "admin", "admin"));
                Assert.False(client.Main.IsConnected);
            }
        }

        [Fact]
        public void TheHostDroppingTheConnectionIsReported()
        {
            var host = new TestHost();
            using (var client = new TestClient(host))
            {
                var byHost = 0;
                var connectedInHandler = false;
                client.Main.DisconnectedByHost += () => { byHost++; connectedInHandler = client.Main.IsConnected; };
                host.Dispose();
                client.Ui.WaitFor(() => !client.Main.IsConnected);
                Assert.True(connectedInHandler);
                Assert.Equal(1, byHost);
            }
        }
    }
}
