using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using NLog;
using pclibCS;
using pclibCS.Database.Model;
using pclibCS.Protocol;

namespace AppLib
{
    public class LoginContext
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The session with the host: connecting and logging in, its state and events, keep-alive,
    /// busy state (its own jobs and the connection's transaction sequences) and the calls on the
    /// host's staged database edits.
    /// </summary>
    public class LnMain
    {
        /// <summary>
        /// Where a connection attempt ended: not connected, stopped at the login, logged in, or
        /// refused for its protocol version.
        /// </summary>
        public enum MainState
        {
            Disconnected,
            Authenticated,
            Ready,
            ProtocolVersionNotMatch
        }

        private const int ConnectTimeout = 10000;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly DpProtocol _protocol;
        private ILnTimer _keepAliveTimer;
        private int _keepAlivePeriod = 10000;
        private int _keepAliveTimeout = 60000;
        private string _host;
        private int _port;
        private bool _dbDirty;
        private bool _dbErrors;
        private int _busyCount;

        public event Action<MainState, string> ConnectingCompleted;
        public event Action ConnectingStarted;
        public event Action DisconnectedByHost;
        public event Action DisconnectedByUser;
        public event Action<bool> IsBusyChanged;
        public event Action<string> BusyStringChanged;
        public event Action<bool> DbHasErrorsChanged;

        public LnMain() : this(DpProtocol.GetInstance())
        {
        }

        public LnMain(DpProtocol protocol)
        {
            _protocol = protocol;
            _protocol.EventReceived += OnEvent;
            _protocol.Disconnected += OnDisconnected;
            _protocol.SequenceStarted += AsyncFuncStart;
            _protocol.SequenceBusyStringChanged += busyString => BusyStringChanged?.Invoke(busyString);
            _protocol.SequenceDone += AsyncFuncDone;
        }

        public ILnTimerFactory TimerFactory { get; set; }

        /// <summary>
        /// Where the session's events and the connection's answers run; none runs them on the
        /// connection's threads.
        /// </summary>
        public ILnDispatcher Dispatcher
        {
            get { return _protocol.Dispatcher; }
            set { _protocol.Dispatcher = value; }
        }

        public ModelMapper Mapper { get; private set; }
        public LoginContext LoginContext { get; } = new LoginContext();
        public int DefaultHostPort { get; set; }

        /// <summary>
        /// The description the host must give of itself in the hello ("SERVER" for this client).
        /// </summary>
        public string RemoteHostSupportedDescription { get; set; }
        public string LocalClientDescription { get; set; }
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public bool ConnectionWasInterrupted { get; private set; }
        public bool DisableVersionCheck { get; set; }
        public bool ForcedLogout { get; set; }

        public void UseDatabase(ModelMapper mapper)
        {
            Mapper = mapper;
        }

        /// <summary>
        /// Connects to the host and logs in, in the background; ConnectingCompleted tells how it
        /// ended.
        /// </summary>
        public void Connect(string host, int port, string username, string password)
        {
            _host = host;
            _port = port;
            LoginContext.Username = username;
            LoginContext.Password = password;
            IsConnecting = true;
            ConnectionWasInterrupted = false;
            ConnectingStarted?.Invoke();

            Task.Run(() =>
            {
                string error;
                var state = ConnectAndLogin(out error);
                Raise(() =>
                {
                    IsConnecting = false;
                    IsConnected = state == MainState.Ready;
                    if (IsConnected)
                        StartKeepAlive();
                    ConnectingCompleted?.Invoke(state, error);
                });
            });
        }

        /// <summary>
        /// Stops a connection attempt that is still running.
        /// </summary>
        public void InterruptConnecting()
        {
            if (!IsConnecting)
                return;
            ConnectionWasInterrupted = true;
            _protocol.Close();
        }

        /// <summary>
        /// Ends the session from this side; it is disconnected by the time this returns.
        /// </summary>
        public void Disconnect()
        {
            _protocol.Close();
            OnDisconnected(false);
        }

        public string FormatHostString()
        {
            return _host + ":" + _port;
        }

        public void SetKeepAliveSendingPeriod(int ms)
        {
            _keepAlivePeriod = ms;
        }

        public void SetKeepAliveTimeout(int ms)
        {
            _keepAliveTimeout = ms;
        }

        /// <summary>
        /// A job of its own starts: the session is busy, with this text, until AsyncFuncDone.
        /// </summary>
        public void AsyncFuncStart(string busyString)
        {
            if (++_busyCount == 1)
                IsBusyChanged?.Invoke(true);
            BusyStringChanged?.Invoke(busyString);
        }

        public void AsyncFuncDone()
        {
            if (_busyCount > 0 && --_busyCount == 0)
                IsBusyChanged?.Invoke(false);
        }

        public bool DbIsDirty()
        {
            return _dbDirty;
        }

        public bool DbAreAllChangesOk()
        {
            return !_dbErrors;
        }

        public bool DbCanSave()
        {
            return IsConnected && _dbDirty && !_dbErrors;
        }

        public bool DbCanUndoAll()
        {
            return IsConnected && _dbDirty;
        }

        /// <summary>
        /// Commits the edits staged on the host.
        /// </summary>
        public void DbSave(Action<bool> done)
        {
            _protocol.Send(new JsonObject { ["op"] = "db.save" }, answer => done?.Invoke(answer["error"] == null));
        }

        /// <summary>
        /// Drops the edits staged on the host; it sends the old rows back as row events.
        /// </summary>
        public void DbUndoAll(Action done)
        {
            _protocol.Send(new JsonObject { ["op"] = "db.undo" }, answer => done?.Invoke());
        }

        private MainState ConnectAndLogin(out string error)
        {
            error = null;
            try
            {
                _protocol.Connect(_host, _port, LocalClientDescription, ConnectTimeout);
            }
            catch (Exception e)
            {
                _logger.Error("connecting to " + FormatHostString() + " failed: " + e.Message);
                error = e.Message;
                return MainState.Disconnected;
            }

            if (_protocol.RemoteProtocolVersion != DpProtocol.ProtocolVersion)
            {
                _protocol.Close();
                return MainState.ProtocolVersionNotMatch;
            }
            if (RemoteHostSupportedDescription != null && _protocol.RemoteDescription != RemoteHostSupportedDescription)
            {
                _protocol.Close();
                error = SharedStrings.Resources.AuthorizationHostError;
                return MainState.Authenticated;
            }

            var answer = _protocol.Request(new JsonObject { ["op"] = "login", ["user"] = LoginContext.Username, ["password"] = LoginContext.Password });
            if (ConnectionWasInterrupted)
                return MainState.Disconnected;
            if (answer["error"] != null)
            {
                _protocol.Close();
                error = (string)answer["error"];
                return MainState.Authenticated;
            }
            return MainState.Ready;
        }

        private void StartKeepAlive()
        {
            if (TimerFactory == null)
                return;
            _keepAliveTimer = TimerFactory.Create();
            _keepAliveTimer.Interval = _keepAlivePeriod;
            _keepAliveTimer.Tick += () =>
            {
                if ((DateTime.UtcNow - _protocol.LastReceived).TotalMilliseconds > _keepAliveTimeout)
                    _protocol.Close(lost: true);
                else
                    _protocol.Send(new JsonObject { ["op"] = "ping" }, null);
            };
            _keepAliveTimer.Start();
        }

        private void OnDisconnected(bool byHost)
        {
            _keepAliveTimer?.Stop();
            _keepAliveTimer = null;
            _dbDirty = false;
            if (!IsConnected)
                return;
            // The handlers still see the session connected, so they can store what belongs to it.
            if (byHost)
                DisconnectedByHost?.Invoke();
            else
                DisconnectedByUser?.Invoke();
            IsConnected = false;
        }

        private void OnEvent(JsonObject message)
        {
            if ((string)message["event"] != "db.state")
                return;
            _dbDirty = (bool)message["dirty"];
            var errors = (bool)message["errors"];
            if (errors != _dbErrors)
            {
                _dbErrors = errors;
                DbHasErrorsChanged?.Invoke(errors);
            }
        }

        private void Raise(Action action)
        {
            if (Dispatcher != null)
                Dispatcher.BeginInvoke(this, action, null);
            else
                action();
        }
    }
}
