using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using NLog;

namespace pclibCS.Protocol
{
    /// <summary>
    /// The TCP connection to the host: one UTF-8 JSON object a line. A request carries an "id" and
    /// its answer the same id ("error" set when it failed); an object with "event" is pushed by the
    /// host at any time. Answers given to callbacks and events come through Dispatcher when one is
    /// set, else on the connection's own event thread, in the order they arrived.
    /// </summary>
    public class DpProtocol
    {
        public const int ProtocolVersion = 1;
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new TextColumnConverter() } };

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static DpProtocol _instance;

        private readonly object _lock = new object();
        private readonly Dictionary<int, Action<JsonObject>> _pending = new Dictionary<int, Action<JsonObject>>();
        private TcpClient _client;
        private StreamWriter _writer;
        private BlockingCollection<Action> _events;
        private int _lastId;
        private bool _closing;

        public static DpProtocol GetInstance()
        {
            return _instance ?? (_instance = new DpProtocol());
        }

        public ILnDispatcher Dispatcher { get; set; }
        public string RemoteDescription { get; private set; }
        public int RemoteProtocolVersion { get; private set; }
        /// <summary>
        /// False as soon as Close ends the connection from this side, before Disconnected comes.
        /// </summary>
        public bool IsConnected { get { return _client != null && !_closing; } }
        public DateTime LastReceived { get; private set; }

        public event Action<JsonObject> EventReceived;

        /// <summary>
        /// The connection ended; true when the host or the network ended it, false when Close did.
        /// </summary>
        public event Action<bool> Disconnected;

        /// <summary>
        /// A Sequence on this connection started (with its busy text), changed its busy text, or
        /// ended.
        /// </summary>
        public event Action<string> SequenceStarted;
        public event Action<string> SequenceBusyStringChanged;
        public event Action SequenceDone;

        /// <summary>
        /// Connects and exchanges the hello, in which each side names itself and its protocol
        /// version. Throws when the host can't be reached.
        /// </summary>
        public void Connect(string host, int port, string localDescription, int timeoutMs)
        {
            var client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(host, port).Wait(timeoutMs))
                    throw new TimeoutException("Connecting to " + host + ":" + port + " timed out");
            }
            catch
            {
                client.Dispose();
                throw;
            }

            var events = new BlockingCollection<Action>();
            lock (_lock)
            {
                _client = client;
                _closing = false;
                _events = events;
                _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            }
            new Thread(() => { foreach (var action in events.GetConsumingEnumerable()) action(); }) { IsBackground = true, Name = "DpProtocol events" }.Start();
            new Thread(() => ReadLoop(client, events)) { IsBackground = true, Name = "DpProtocol reader" }.Start();

            var hello = Request(new JsonObject { ["op"] = "hello", ["client"] = localDescription, ["version"] = ProtocolVersion }, timeoutMs);
            if (hello["error"] != null)
                throw new IOException((string)hello["error"]);
            RemoteDescription = (string)hello["host"];
            RemoteProtocolVersion = (int)hello["version"];
        }

        /// <summary>
        /// Sends a request and waits for its answer.
        /// </summary>
        public JsonObject Request(JsonObject request, int timeoutMs = 30000)
        {
            JsonObject answer = null;
            using (var received = new ManualResetEventSlim())
            {
                if (!Write(request, a => { answer = a; received.Set(); }))
                    return Failed("Not connected");
                if (!received.Wait(timeoutMs))
                    return Failed("No answer from the host");
            }
            return answer;
        }

        /// <summary>
        /// Sends a request; its answer goes to the callback (which may be null).
        /// </summary>
        public void Send(JsonObject request, Action<JsonObject> answered)
        {
            if (!Write(request, answered == null ? null : a => Post(() => answered(a))) && answered != null)
                Post(() => answered(Failed("Not connected")));
        }

        /// <summary>
        /// Tells the host that this client accepts its database version; from then on the host
        /// pushes the database events to it.
        /// </summary>
        public void DbVersionMatched()
        {
            Send(new JsonObject { ["op"] = "db.open" }, null);
        }

        /// <summary>
        /// Ends the connection from this side; lost tells that the host stopped answering, so the
        /// end counts as the host's.
        /// </summary>
        public void Close(bool lost = false)
        {
            lock (_lock)
            {
                _closing = !lost;
                _client?.Close();
            }
        }

        /// <summary>
        /// Runs the action where answers and events run.
        /// </summary>
        public void Post(Action action)
        {
            var dispatcher = Dispatcher;
            if (dispatcher != null)
                dispatcher.BeginInvoke(this, action, null);
            else
                lock (_lock)
                    if (_events != null && !_events.IsAddingCompleted)
                        _events.Add(action);
        }

        internal void OnSequenceStarted(string busyString)
        {
            SequenceStarted?.Invoke(busyString);
        }

        internal void OnSequenceBusyStringChanged(string busyString)
        {
            SequenceBusyStringChanged?.Invoke(busyString);
        }

        internal void OnSequenceDone()
        {
            SequenceDone?.Invoke();
        }

        private bool Write(JsonObject request, Action<JsonObject> answered)
        {
            lock (_lock)
            {
                if (_client == null)
                    return false;
                var id = ++_lastId;
                request["id"] = id;
                if (answered != null)
                    _pending[id] = answered;
                try
                {
                    _writer.WriteLine(request.ToJsonString());
                }
                catch (Exception e)
                {
                    _logger.Error("sending failed: " + e.Message);
                    _pending.Remove(id);
                    return false;
                }
                return true;
            }
        }

        private void ReadLoop(TcpClient client, BlockingCollection<Action> events)
        {
            try
            {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    LastReceived = DateTime.UtcNow;
                    var message = JsonNode.Parse(line).AsObject();
                    if (message["event"] != null)
                    {
                        Post(() => EventReceived?.Invoke(message));
                        continue;
                    }
                    Action<JsonObject> answered;
                    lock (_lock)
                    {
                        var id = (int)message["id"];
                        if (_pending.TryGetValue(id, out answered))
                            _pending.Remove(id);
                    }
                    answered?.Invoke(message);
                }
            }
            catch (Exception e)
            {
                _logger.Info("connection ended: " + e.Message);
            }

            Action<JsonObject>[] waiting;
            bool byHost;
            lock (_lock)
            {
                if (_client != client)
                    return;
                byHost = !_closing;
                _client.Dispose();
                _client = null;
                waiting = new Action<JsonObject>[_pending.Count];
                _pending.Values.CopyTo(waiting, 0);
                _pending.Clear();
            }
            foreach (var answered in waiting)
                answered(Failed("Disconnected", "DisconnectedByHost"));
            Post(() => Disconnected?.Invoke(byHost));
            lock (_lock)
                events.CompleteAdding();
        }

        private static JsonObject Failed(string error, string source = "Network")
        {
            return new JsonObject { ["error"] = error, ["source"] = source };
        }
    }

    /// <summary>
    /// Text columns (byte[]) go over the wire as UTF-8 text.
    /// </summary>
    public class TextColumnConverter : JsonConverter<byte[]>
    {
        public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return Encoding.UTF8.GetBytes(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(Database.Model.ModelMapper.GetEncodedString(value));
        }
    }
}
