/*
 * Checks the device info, clock, restart, licence, bus log and real-time data repositories against
 * central unit 1, and the notifications repository on its own. UnitSession connects an LnMain to a
 * TestHost, either directly to the unit or through the server. Its Run method turns a repository's
 * done callback into a returned result. Each session disconnects before it stops its host.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AppLib;
using AppLib.Settings;
using CentralModelLib.Model;
using CentralModelLib.Repository;
using pclibCS;
using Xunit;

namespace ControlPanel.Tests
{
    public class CentralUnitTests
    {
        [Fact]
        public void DeviceInfoIsReadFromTheUnitAndFromAFile()
        {
            using (var unit = new UnitSession())
            {
                var repo = new DeviceInfoRepository(null, CentralUnitType.Main);
                Assert.True(unit.Run(repo.LoadFromDevice).Success);
                var info = repo.DeviceInfo;
                // The firmware version is compared in its short form, and the device time is read
                // as Unix seconds.
                Assert.Equal(("1234", "4.2.0", 3, "EG25"), (info.SerialNumber, info.FwVersion.ToShortVersionString(), info.ScriptVersion, info.ModuleAppFwVersion));
                Assert.Equal(DateTime.UnixEpoch.AddSeconds(1700000000), info.ActualDeviceTime);

                var local = new DeviceInfoRepository(null, CentralUnitType.Main, true);
                Assert.True(local.LoadFromFile(Path.Combine(unit.Folder, "proc", "hwinfo.xml")));
                Assert.Equal("1234", local.DeviceInfo.SerialNumber);
            }
        }

        [Fact]
        public void TheUnitsClockIsSetAndReadAndARestartEndsTheConnection()
        {
            using (var unit = new UnitSession())
            {
                var repo = new DeviceInfoRepository(null, CentralUnitType.Main, true);
                var time = Path.GetTempFileName();
                File.WriteAllText(time, "1800000000");
                // The seconds in the file are set on the unit, and the file is deleted afterwards,
                // as the next line checks.
                Assert.True(unit.Run(done => repo.SaveTimeToDevice(done, time)).Success);
                Assert.False(File.Exists(time));
                Assert.True(unit.Run(repo.LoadTimeFromDevice).Success);
                Assert.Equal(DateTime.UnixEpoch.AddSeconds(1800000000), repo.DeviceInfo.ActualDeviceTime);

                var restarted = false;
                var dropped = false;
                repo.SuccessfullyRestarted += () => restarted = true;
                unit.Main.DisconnectedByHost += () => dropped = true;
                // The restart succeeds, and then the host drops the connection.
                // SuccessfullyRestarted must have fired by the time the drop is seen.
                Assert.True(unit.Run(repo.RestartDevice).Success);
                unit.Ui.WaitFor(() => dropped);
                Assert.True(restarted);
            }
        }

        [Fact]
        public void TheLicenceIsReadButNoLicenceFileIsAccepted()
        {
            using (var unit = new UnitSession())
            {
                var repo = new LicenseRepository(new DeviceInfoRepository(null, CentralUnitType.Main, true));
                var result = unit.Run(repo.LoadFromDevice);
                Assert.Equal((true, "License was loaded."), (result.Success, result.Info));
                Assert.Equal("260010000000001", repo.License.AllowedImsiNumbers);

                var file = Path.Combine(unit.Folder, "proc", "license.lic");
                string serial = null;
                // The unit's own licence file is rejected as NotValid, yet the next line still
                // reads its lines.
                Assert.Equal(CheckLicenseResult.NotValid, repo.CheckLicenceFile(file, ref serial));
                // GetLicenceFile returns the file's key=value lines in file order.
                Assert.Equal(new[] { "product=L8", "id=1234", "allowed_imsi_numbers=260010000000001" }, repo.GetLicenceFile(file));
                // The save is refused, and no lic folder appears on the unit.
                Assert.False(repo.SaveToDevice(file, null));
                Assert.False(Directory.Exists(Path.Combine(unit.Folder, "lic")));
            }
        }

        [Fact]
        public void TheBusLogTableIsReadAndKeptInAFile()
        {
            using (var unit = new UnitSession())
            {
                var repo = new LnBusLogsRepository();
                Assert.True(unit.Run(repo.LoadFromDevice).Success);
                // The table has one row, whose 20th value is "20".
                Assert.Equal("20", repo.Rows.Single().Values[19]);

                var file = Path.GetTempFileName();
                Assert.True(repo.SaveToFile(file));
                repo.Reset();
                Assert.True(repo.LoadFromFile(file));
                // An added line with three values makes the file unreadable, and the failed load
                // keeps the single row loaded before.
                File.AppendAllText(file, "1 2 3\n");
                Assert.False(repo.LoadFromFile(file));
                Assert.Single(repo.Rows);
                File.Delete(file);

                // Without the proc/lnbus file, the load from the unit fails.
                File.Delete(Path.Combine(unit.Folder, "proc", "lnbus"));
                Assert.False(unit.Run(repo.LoadFromDevice).Success);
            }
        }

        [Fact]
        public void RealTimeDataIsReadFromAUnitBehindTheServerAndFromNewMonitorFiles()
        {
            using (var unit = new UnitSession(false))
            {
                // The serial given here is also part of the monitor file's name below; TargetId 1
                // addresses the unit behind the server.
                var repo = new RealTimeDataRepository("1234") { Dispatcher = unit.Ui, TargetId = 1 };
                Assert.True(unit.Run(repo.LoadFromDevice).Success);
                Assert.Equal((1, 17, ModuleType.Gsm), (repo.Data.CoreState, repo.Data.GsmSignal, repo.ModuleType));

                var monitor = Path.Combine(CommonSettings.ProgramConfigCompanyAndProductAndAppPath, "monitor_1234_1");
                File.WriteAllText(monitor, "GSM_SIGNAL=25\n");
                // The wait ends only when both the new signal of 25 and the removal of the monitor
                // file are seen.
                unit.Ui.WaitFor(() => repo.Data.GsmSignal == 25 && !File.Exists(monitor));
                repo.Reset();
            }
        }

        [Fact]
        public void NotificationsAreMadeAndKept()
        {
            var repo = new NotificationsRepository();
            repo.NewNotifications();
            ((NotificationModel)repo.GetNotification(0)).Behaviours.Add(new IOBehaviorModel { Type = "SendSMS", TelNum = "112" });
            // The writer leaves the stream open, so it can be rewound and read back.
            var stream = new MemoryStream();
            using (var writer = new StreamWriter(stream, leaveOpen: true))
                repo.Serialize(writer);
            stream.Position = 0;

            var copy = new NotificationsRepository();
            // The stream is read back as version 1.
            Assert.True(copy.DeserializeNotificationsConfig(stream, 1));
            Assert.Equal("112", ((NotificationModel)copy.GetNotification(0)).Behaviours.Single().TelNum);

            // As many entries as version 1 defines, but one of them defined only since version 2.
            copy.NotificationsConfiguration.Notifications[1] = new NotificationModel { Type = "PowerFailure", TypeEnumValue = 3 };
            // After conversion to version 1 the two entries carry enum values 1 and 2, so the
            // PowerFailure entry set just before is no longer there.
            Assert.True(copy.ConvertNotifications(1));
            Assert.Equal(new[] { 1, 2 }, copy.NotificationsConfiguration.Notifications.Select(n => n.TypeEnumValue));
        }
    }

    /// <summary>
    /// The stand-in host as central unit 1 of its data (or as the server with that unit behind
    /// it), and a session on DpProtocol.GetInstance(), the connection the repositories use.
    /// </summary>
    public sealed class UnitSession : IDisposable
    {
        private readonly TestHost _host = new TestHost();

        public UnitSession(bool direct = true)
        {
            Folder = Path.Combine(_host.Host.UnitsFolder, "1");
            // Only a direct session points the host's unit folder at unit 1; otherwise the host
            // plays the server.
            if (direct)
                _host.Host.UnitFolder = Folder;
            // RemoteHostSupportedDescription is set to match the role the host plays in this
            // session.
            Main = new LnMain { Dispatcher = Ui, RemoteHostSupportedDescription = direct ? "CENTRAL_UNIT" : "SERVER", LocalClientDescription = "CONTROL_PANEL" };
            // Connecting is asynchronous. The completion event sets the gate, and a timeout after
            // 15 seconds or an unconnected result fails the test with "connecting failed".
            using (var done = new ManualResetEventSlim())
            {
                Main.ConnectingCompleted += (state, error) => done.Set();
                Main.Connect("127.0.0.1", _host.Host.Port, "admin", "admin");
                Assert.True(done.Wait(15000) && Main.IsConnected, "connecting failed");
            }
        }

        public TestDispatcher Ui { get; } = new TestDispatcher();
        public LnMain Main { get; }
        public string Folder { get; }

        /// <summary>
        /// Starts a repository's device operation and waits for its done action.
        /// </summary>
        public RepositoryResultEventArgs Run(Action<EventHandler<RepositoryResultEventArgs>> start)
        {
            RepositoryResultEventArgs result = null;
            // start runs on the dispatcher, and its done handler keeps the event args, which
            // WaitFor then polls for.
            Ui.Run(() => start((s, e) => result = e));
            Ui.WaitFor(() => result != null);
            return result;
        }

        public void Dispose()
        {
            // The connection is closed before the host is disposed.
            Main.Disconnect();
            _host.Dispose();
        }
    }
}
