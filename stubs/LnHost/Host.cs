// Stand-in for the lift-alarm server and the central units behind it. It speaks the client's own
// line protocol (pclibCS.Protocol.DpProtocol), keeps the tables in memory, loaded from
// data/seed.json, stages every edit until db.save and drops them on db.undo, and pushes row events
// to every client that opened the database. Its rules of its own: a USER's username must be
// unique, a duplicate is kept but reported as an error on that column; clients don't write the
// licence (LICENSE, LIFT_GROUP.license_*). It serves the file
// transactions from data/files (its own files) and data/units/<id> (those of the central unit a
// request targets). With UnitFolder set it stands in for a central unit itself instead: it names
// itself CENTRAL_UNIT, serves that folder's files, logs in by the unit's password and restarts.
// A unit takes a sent cfg/settings.xmn as its settings.xml, and grants its log lock (/log/.lock
// set to the byte 1) at the next read of it, which then holds 1 1 until the lock is set to 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using pclibCS.Database.Model;
using pclibCS.External;
using pclibCS.Protocol;

namespace LnHost
{
    public class Host : IDisposable
    {
        private readonly object _lock = new object();
        private readonly TcpListener _listener;
        private readonly List<Session> _sessions = new List<Session>();
        private readonly Dictionary<(string, uint, string), string> _errors = new Dictionary<(string, uint, string), string>();
        /// <summary>
        /// The last id given in each table: an id is not given twice, even after its row is deleted.
        /// </summary>
        private readonly Dictionary<string, uint> _lastIds = new Dictionary<string, uint>();
        private SortedDictionary<string, SortedDictionary<uint, GenTableBase>> _tables;
        private string _committed;
        private bool _restart;

        public Host(string dataFolder, int port)
        {
            _tables = Load(File.ReadAllText(Path.Combine(dataFolder, "seed.json")));
            _committed = Save(_tables);
            FilesFolder = Path.Combine(dataFolder, "files");
            UnitsFolder = Path.Combine(dataFolder, "units");
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// How the host names itself in the hello.
        /// </summary>
        public string Description { get; set; } = "SERVER";
        public int ProtocolVersion { get; set; } = DpProtocol.ProtocolVersion;
        public string FilesFolder { get; }

        /// <summary>
        /// Holds a folder of files for each central unit, named by its id.
        /// </summary>
        public string UnitsFolder { get; }

        /// <summary>
        /// The files of the central unit the host stands in for; null when it stands in for the
        /// server.
        /// </summary>
        public string UnitFolder { get; set; }
        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var session = new Session(_listener.AcceptTcpClient());
                        lock (_lock)
                            _sessions.Add(session);
                        new Thread(() => Serve(session)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and drops every client, as a host going away does.
        /// </summary>
        public void Dispose()
        {
            _listener.Stop();
            lock (_lock)
                foreach (var session in _sessions)
                    session.Client.Close();
        }

        private void Serve(Session session)
        {
            try
            {
                var reader = new StreamReader(session.Client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var request = JsonNode.Parse(line).AsObject();
                    JsonObject answer;
                    lock (_lock)
                    {
                        try
                        {
                            answer = Handle(session, request);
                        }
                        catch (Exception e)
                        {
                            answer = new JsonObject { ["error"] = e.Message, ["source"] = "Host", ["code"] = e.HResult };
                        }
                    }
                    answer["id"] = request["id"]?.DeepClone();
                    session.Send(answer);
                    lock (_lock)
                        if (_restart)
                        {
                            _restart = false;
                            foreach (var other in _sessions)
                                other.Client.Client.Shutdown(SocketShutdown.Both);
                        }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            lock (_lock)
                _sessions.Remove(session);
            session.Client.Close();
        }

        private JsonObject Handle(Session session, JsonObject request)
        {
            var op = (string)request["op"];
            switch (op)
            {
                case "hello":
                    return new JsonObject { ["host"] = UnitFolder == null ? Description : "CENTRAL_UNIT", ["version"] = ProtocolVersion };
                case "ping":
                    return new JsonObject();
                case "login":
                    session.LoggedIn = UnitFolder != null ? UnitPasswordMatches((string)request["password"]) : Rows("USER").Any(u =>
                        Text(u, "username") == (string)request["user"] && Text(u, "password") == (string)request["password"]);
                    return session.LoggedIn ? new JsonObject() : Error("Wrong user name or password");
            }
            if (!session.LoggedIn)
                return Error("Not logged in");

            var table = (string)request["table"];
            // The licence is the server's own: clients write neither its LICENSE row nor the lift
            // groups' licence columns.
            if (table == "LICENSE" && op != "db.read"
                || table == "LIFT_GROUP" && (((string)request["column"])?.StartsWith("license_") == true
                    || (int?)request["row"]?["license_users"] > 0 || (int?)request["row"]?["license_intercoms"] > 0))
                return Error("The licence is not written by clients");
            switch (op)
            {
                case "db.open":
                    session.DbOpen = true;
                    session.Send(State());
                    return new JsonObject();
                case "db.read":
                    var rows = request["rowId"] == null ? Rows(table) : Rows(table).Where(r => r.id == (uint)request["rowId"]);
                    return new JsonObject { ["rows"] = new JsonArray(rows.Select(r => ModelMapper.ToNode(r)).ToArray()) };
                case "db.create":
                    var row = (GenTableBase)request["row"].Deserialize(ModelMapper.RowType(table), DpProtocol.JsonOptions);
                    row.id = _lastIds[table] = Math.Max(_lastIds.GetValueOrDefault(table), Rows(table).Select(r => r.id).DefaultIfEmpty().Max()) + 1;
                    Table(table)[row.id] = row;
                    Push(RowEvent("db.created", table, row), session);
                    Check(table, row);
                    Push(State());
                    return new JsonObject { ["rowId"] = row.id };
                case "db.update":
                    row = Table(table)[(uint)request["rowId"]];
                    var field = row.GetType().GetField((string)request["column"]);
                    field.SetValue(row, request["value"].Deserialize(field.FieldType, DpProtocol.JsonOptions));
                    var updated = RowEvent("db.updated", table, row);
                    updated["column"] = field.Name;
                    Push(updated, session);
                    Check(table, row);
                    Push(State());
                    return new JsonObject();
                case "db.delete":
                    row = Table(table)[(uint)request["rowId"]];
                    Table(table).Remove(row.id);
                    foreach (var key in _errors.Keys.Where(k => k.Item1 == table && k.Item2 == row.id).ToList())
                        _errors.Remove(key);
                    Push(RowEvent("db.deleted", table, row), session);
                    Push(State());
                    return new JsonObject();
                case "db.save":
                    _committed = Save(_tables);
                    Push(State());
                    return new JsonObject();
                case "db.undo":
                    Undo();
                    Push(State());
                    return new JsonObject();
                case "file.recv":
                    var path = ExistingFile(request);
                    var data = File.ReadAllBytes(path);
                    if ((string)request["path"] == "/log/.lock" && data.SequenceEqual(new byte[] { 1 }))
                        File.WriteAllBytes(path, new byte[] { 1, 1 });
                    return new JsonObject { ["data"] = Convert.ToBase64String(data) };
                case "file.send":
                    path = FilePath(request);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, Convert.FromBase64String((string)request["data"]));
                    _restart = UnitFolder != null && (string)request["path"] == "/proc/shell" && File.ReadAllText(path).StartsWith("restart 1");
                    if ((string)request["path"] == "/cfg/settings.xmn")
                        File.Move(path, Path.ChangeExtension(path, "xml"), true);
                    return new JsonObject();
                case "file.list":
                    path = FilePath(request);
                    if (!Directory.Exists(path))
                        throw new DirectoryNotFoundException("No such folder: " + request["path"]);
                    var entries = new DirectoryInfo(path).GetFileSystemInfos().OrderBy(f => f.Name, StringComparer.Ordinal);
                    return new JsonObject { ["files"] = new JsonArray(entries.Select(f => (JsonNode)new JsonObject
                        { ["name"] = f.Name, ["size"] = (f as FileInfo)?.Length ?? 0, ["dir"] = f is DirectoryInfo }).ToArray()) };
                case "file.remove":
                    File.Delete(ExistingFile(request));
                    return new JsonObject();
                case "file.crc":
                    using (var stream = File.OpenRead(ExistingFile(request)))
                        return new JsonObject { ["crc"] = CRC32.Compute(stream) };
            }
            return Error("Unknown request " + op);
        }

        /// <summary>
        /// The file a request's path names: under the server's files, or under the files of the
        /// central unit it targets. Slashes are the separators, doubled or leading ones are
        /// dropped, and a path that leads outside those files is refused.
        /// </summary>
        private string FilePath(JsonObject request)
        {
            var root = Path.GetFullPath(UnitFolder ?? (request["target"] == null ? FilesFolder : Path.Combine(UnitsFolder, ((uint)request["target"]).ToString())));
            var path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Path.Combine(root, ((string)request["path"]).TrimStart('/'))));
            if (path != root && !path.StartsWith(root + Path.DirectorySeparatorChar))
                throw new UnauthorizedAccessException("Outside the files: " + request["path"]);
            return path;
        }

        /// <summary>
        /// A central unit takes any user name, and until its password is set (proc/setpwd holds the
        /// first 30 characters of its hash) any password.
        /// </summary>
        private bool UnitPasswordMatches(string password)
        {
            var file = Path.Combine(UnitFolder, "proc", "setpwd");
            return !File.Exists(file) || File.ReadAllText(file) == Externals.ComputeHash(password).Substring(0, 30);
        }

        private string ExistingFile(JsonObject request)
        {
            var path = FilePath(request);
            if (!File.Exists(path))
                throw new FileNotFoundException("No such file: " + request["path"]);
            return path;
        }

        /// <summary>
        /// Goes back to the tables as last saved and sends every client the row events that take
        /// it there.
        /// </summary>
        private void Undo()
        {
            foreach (var key in _errors.Keys.ToList())
            {
                var error = RowEvent("db.error", key.Item1, Table(key.Item1).GetValueOrDefault(key.Item2) ?? RowStub(key.Item1, key.Item2));
                error["column"] = key.Item3;
                Push(error);
            }
            _errors.Clear();

            var old = Load(_committed);
            foreach (var table in _tables.Keys.Union(old.Keys).ToList())
            {
                var now = Table(table);
                var before = old.GetValueOrDefault(table) ?? new SortedDictionary<uint, GenTableBase>();
                foreach (var row in now.Values.Where(r => !before.ContainsKey(r.id)))
                    Push(RowEvent("db.deleted", table, row));
                foreach (var row in before.Values.Where(r => !now.ContainsKey(r.id)))
                    Push(RowEvent("db.created", table, row));
                foreach (var row in before.Values.Where(r => now.ContainsKey(r.id)))
                {
                    var current = ModelMapper.ToNode(now[row.id]).AsObject();
                    foreach (var column in ModelMapper.ToNode(row).AsObject().Where(c => !JsonNode.DeepEquals(c.Value, current[c.Key])))
                    {
                        var updated = RowEvent("db.updated", table, row);
                        updated["column"] = column.Key;
                        Push(updated);
                    }
                }
            }
            _tables = old;
        }

        /// <summary>
        /// The host's rule: a username used by another USER row is an error on that column.
        /// </summary>
        private void Check(string table, GenTableBase row)
        {
            if (table != "USER")
                return;
            var key = (table, row.id, "username");
            var name = Text(row, "username");
            var taken = name != "" && Rows(table).Any(r => r.id != row.id && Text(r, "username") == name);
            if (taken == _errors.ContainsKey(key))
                return;
            if (taken)
                _errors[key] = "The user name " + name + " is already used";
            else
                _errors.Remove(key);
            var error = RowEvent("db.error", table, row);
            error["column"] = "username";
            error["error"] = taken ? _errors[key] : null;
            Push(error);
        }

        private JsonObject State()
        {
            return new JsonObject { ["event"] = "db.state", ["dirty"] = Save(_tables) != _committed, ["errors"] = _errors.Count > 0 };
        }

        private void Push(JsonObject message, Session except = null)
        {
            foreach (var session in _sessions.Where(s => s.DbOpen && s != except))
                session.Send(message);
        }

        private static JsonObject RowEvent(string name, string table, GenTableBase row)
        {
            return new JsonObject { ["event"] = name, ["table"] = table, ["row"] = ModelMapper.ToNode(row) };
        }

        private static GenTableBase RowStub(string table, uint id)
        {
            var row = (GenTableBase)Activator.CreateInstance(ModelMapper.RowType(table));
            row.id = id;
            return row;
        }

        private SortedDictionary<uint, GenTableBase> Table(string table)
        {
            if (ModelMapper.RowType(table) == null)
                throw new ArgumentException("Unknown table " + table);
            if (!_tables.TryGetValue(table, out var rows))
                _tables[table] = rows = new SortedDictionary<uint, GenTableBase>();
            return rows;
        }

        private IEnumerable<GenTableBase> Rows(string table)
        {
            return Table(table).Values;
        }

        private static string Text(GenTableBase row, string column)
        {
            return ModelMapper.GetEncodedString((byte[])row.GetType().GetField(column).GetValue(row));
        }

        private static JsonObject Error(string text)
        {
            return new JsonObject { ["error"] = text, ["source"] = "Host" };
        }

        private static SortedDictionary<string, SortedDictionary<uint, GenTableBase>> Load(string json)
        {
            var tables = new SortedDictionary<string, SortedDictionary<uint, GenTableBase>>();
            foreach (var table in JsonNode.Parse(json).AsObject())
                tables[table.Key] = new SortedDictionary<uint, GenTableBase>(table.Value.AsArray()
                    .Select(r => (GenTableBase)r.Deserialize(ModelMapper.RowType(table.Key), DpProtocol.JsonOptions))
                    .ToDictionary(r => r.id));
            return tables;
        }

        private static string Save(SortedDictionary<string, SortedDictionary<uint, GenTableBase>> tables)
        {
            return new JsonObject(tables.Where(t => t.Value.Count > 0).Select(t =>
                KeyValuePair.Create(t.Key, (JsonNode)new JsonArray(t.Value.Values.Select(r => ModelMapper.ToNode(r)).ToArray())))).ToJsonString();
        }

        private class Session
        {
            private readonly StreamWriter _writer;

            public Session(TcpClient client)
            {
                Client = client;
                _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            }

            public TcpClient Client { get; }
            public bool LoggedIn { get; set; }
            public bool DbOpen { get; set; }

            public void Send(JsonObject message)
            {
                try
                {
                    lock (_writer)
                        _writer.WriteLine(message.ToJsonString());
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
