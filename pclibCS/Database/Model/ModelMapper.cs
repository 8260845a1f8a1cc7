using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using pclibCS.Protocol;

namespace pclibCS.Database.Model
{
    /// <summary>
    /// The database channel of the connection: reads, creates, updates and deletes rows of the
    /// host's tables and raises the row events the host pushes to every client.
    /// </summary>
    public class ModelMapper
    {
        private readonly DpProtocol _protocol;
        private readonly List<Action> _readsBeforeInit = new List<Action>();
        private bool _initialized;
        private int _readsRunning;

        public event Action<GenTableBase> RowCreated;
        public event Action<GenTableBase> RowDeleted;
        public event Action<GenTableBase, string> RowUpdated;
        public event Action<GenTableBase, string, string> RowError;
        public event Action<bool> BusyChanged;
        public event Action<int> ProgressChanged;

        public ModelMapper() : this(DpProtocol.GetInstance())
        {
        }

        public ModelMapper(DpProtocol protocol)
        {
            _protocol = protocol;
            _protocol.EventReceived += OnEvent;
            _protocol.Disconnected += byHost => _initialized = false;
        }

        /// <summary>
        /// Starts the session's database work: reads asked for before it are sent now.
        /// </summary>
        public void Init()
        {
            Action[] reads;
            lock (_readsBeforeInit)
            {
                _initialized = true;
                reads = _readsBeforeInit.ToArray();
                _readsBeforeInit.Clear();
            }
            foreach (var read in reads)
                read();
        }

        /// <summary>
        /// Reads every row of a table; each comes as RowCreated, then done gets them all.
        /// </summary>
        public void Read(Action<GenTableBase[]> done, Type rowType)
        {
            Read(done, rowType, new JsonObject { ["op"] = "db.read", ["table"] = TableName(rowType) }, true);
        }

        /// <summary>
        /// Reads one row again; only done gets it.
        /// </summary>
        public void Read(Action<GenTableBase[]> done, Type rowType, uint id, bool refresh)
        {
            Read(done, rowType, new JsonObject { ["op"] = "db.read", ["table"] = TableName(rowType), ["rowId"] = id }, false);
        }

        private void Read(Action<GenTableBase[]> done, Type rowType, JsonObject request, bool raiseCreated)
        {
            Action read = () =>
            {
                if (++_readsRunning == 1)
                    BusyChanged?.Invoke(true);
                _protocol.Send(request, answer =>
                {
                    var rows = answer["rows"] is JsonArray array ? array.Select(r => ToRow(r, rowType)).ToArray() : new GenTableBase[0];
                    if (raiseCreated)
                        foreach (var row in rows)
                            RowCreated?.Invoke(row);
                    done?.Invoke(rows);
                    if (--_readsRunning == 0)
                        BusyChanged?.Invoke(false);
                });
            };

            // A read asked for after the session was closed waits for the next session's Init.
            lock (_readsBeforeInit)
            {
                if (!_initialized || !_protocol.IsConnected)
                {
                    _readsBeforeInit.Add(read);
                    return;
                }
            }
            read();
        }

        /// <summary>
        /// Creates the row on the host and sets its id; false when the host refuses it.
        /// </summary>
        public bool Create(GenTableBase row)
        {
            var answer = _protocol.Request(new JsonObject { ["op"] = "db.create", ["table"] = TableName(row.GetType()), ["row"] = ToNode(row) });
            if (answer["error"] != null)
                return false;
            row.id = (uint)answer["rowId"];
            return true;
        }

        public void Update(GenTableBase row, string column)
        {
            var field = row.GetType().GetField(column);
            _protocol.Send(new JsonObject
            {
                ["op"] = "db.update", ["table"] = TableName(row.GetType()), ["rowId"] = row.id, ["column"] = column,
                ["value"] = JsonSerializer.SerializeToNode(field.GetValue(row), field.FieldType, DpProtocol.JsonOptions)
            }, null);
        }

        public void Delete(IModelBase row)
        {
            _protocol.Send(new JsonObject { ["op"] = "db.delete", ["table"] = TableName(row.GetRow().GetType()), ["rowId"] = row.GetRow().id }, null);
        }

        /// <summary>
        /// A new row is created on the host only when accepted, so a cancelled one leaves nothing
        /// to drop there.
        /// </summary>
        public void NewRowCanceledByUser()
        {
        }

        public static string GetEncodedString(byte[] cols)
        {
            return cols == null ? string.Empty : Encoding.UTF8.GetString(cols).TrimEnd('\0');
        }

        public static byte[] GetEncodedBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        /// <summary>
        /// Converts a property value into the type of its column: text into bytes, numbers and
        /// enums into the column's own type.
        /// </summary>
        public static object ToColumnValue(object value, Type columnType)
        {
            if (columnType == typeof(byte[]))
                return value as byte[] ?? GetEncodedBytes((string)value);
            if (columnType.IsEnum)
                return Enum.ToObject(columnType, value);
            return Convert.ChangeType(value, columnType);
        }

        public static string TableName(Type rowType)
        {
            return rowType.Name.Substring("GenDb".Length);
        }

        public static Type RowType(string table)
        {
            return typeof(GenTableBase).Assembly.GetType("pclibCS.Generated.GeneratedTables.GenDb" + table);
        }

        public static JsonNode ToNode(GenTableBase row)
        {
            return JsonSerializer.SerializeToNode(row, row.GetType(), DpProtocol.JsonOptions);
        }

        private static GenTableBase ToRow(JsonNode node, Type rowType)
        {
            return (GenTableBase)node.Deserialize(rowType, DpProtocol.JsonOptions);
        }

        private void OnEvent(JsonObject message)
        {
            var rowType = message["table"] == null ? null : RowType((string)message["table"]);
            if (rowType == null)
                return;
            var row = ToRow(message["row"], rowType);
            switch ((string)message["event"])
            {
                case "db.created":
                    RowCreated?.Invoke(row);
                    break;
                case "db.updated":
                    RowUpdated?.Invoke(row, (string)message["column"]);
                    break;
                case "db.deleted":
                    RowDeleted?.Invoke(row);
                    break;
                case "db.error":
                    RowError?.Invoke(row, (string)message["column"], (string)message["error"]);
                    break;
            }
        }
    }
}
