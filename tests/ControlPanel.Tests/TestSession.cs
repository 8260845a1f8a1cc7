using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using AppLib;
using pclibCS;
using pclibCS.Database.Model;
using pclibCS.Protocol;
using serverModelLib;
using ServerViewModelLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ControlPanel.Tests
{
    /// <summary>
    /// A thread that plays the UI thread: the session's events run on it, and so does the test's
    /// own work on the model.
    /// </summary>
    public sealed class TestDispatcher : ILnDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public TestDispatcher()
        {
            new Thread(() =>
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                    try { action(); } catch (Exception e) { Error = e; }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The last exception a posted call threw (such as a path into WPF, which does not run
        /// here); the thread goes on.
        /// </summary>
        public Exception Error { get; private set; }

        public void BeginInvoke(object sender, Delegate method, object arg)
        {
            _queue.Add(() => method.DynamicInvoke(arg == null ? null : new[] { arg }));
        }

        public T Run<T>(Func<T> func)
        {
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _queue.Add(() => { try { result = func(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null)
                throw error;
            return result;
        }

        public void Run(Action action)
        {
            Run(() => { action(); return 0; });
        }

        /// <summary>
        /// Waits until the condition, checked on this thread, holds.
        /// </summary>
        public void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!Run(condition))
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out waiting for a condition");
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// The stand-in host on a free loopback port, over a copy of its data.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        public TestHost()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "lnhost-" + Guid.NewGuid());
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), DataFolder);
            Host = new LnHost.Host(DataFolder, 0);
            Host.Start();
        }

        public LnHost.Host Host { get; }
        public string DataFolder { get; }

        public void Dispose()
        {
            Host.Dispose();
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    /// <summary>
    /// A client joined as the program joins it: LnMain with its ModelMapper, connected and logged
    /// in, then the database opened and a ServerModel over the mapper.
    /// </summary>
    public sealed class TestClient : IDisposable
    {
        public TestClient(TestHost host, string user = "admin", string password = "admin")
        {
            Protocol = new DpProtocol();
            // The latest client's connection is the program's one, which DpProtocol.GetInstance() gives.
            typeof(DpProtocol).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Protocol);
            Main = new LnMain(Protocol) { Dispatcher = Ui, RemoteHostSupportedDescription = "SERVER", LocalClientDescription = "CONTROL_PANEL" };
            Main.UseDatabase(new ModelMapper(Protocol));
            LastState = Connect(host.Host.Port, user, password);
            if (LastState != LnMain.MainState.Ready)
                return;
            Protocol.DbVersionMatched();
            Model = Ui.Run(() => new ServerModel(Main.Mapper));
            EntityManagerProxy.Manager = Model;
            Ui.Run(() => Model.Init());
        }

        public TestDispatcher Ui { get; } = new TestDispatcher();
        public DpProtocol Protocol { get; }
        public LnMain Main { get; }
        public ServerModel Model { get; }
        public LnMain.MainState LastState { get; private set; }
        public string LastError { get; private set; }

        public LnMain.MainState Connect(int port, string user, string password, string host = "127.0.0.1")
        {
            using (var done = new ManualResetEventSlim())
            {
                Action<LnMain.MainState, string> completed = (state, error) => { LastState = state; LastError = error; done.Set(); };
                Main.ConnectingCompleted += completed;
                Main.Connect(host, port, user, password);
                Assert.True(done.Wait(15000), "connecting did not complete");
                Main.ConnectingCompleted -= completed;
            }
            return LastState;
        }

        public void Dispose()
        {
            Main.Disconnect();
        }
    }
}
