using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using pclibCS.External;

namespace pclibCS.Protocol.Transactions
{
    /// <summary>
    /// One request of a Sequence; after it ran, Error tells whether it failed and the Error*
    /// members why.
    /// </summary>
    public abstract class Transaction
    {
        public bool Error { get; private set; }

        /// <summary>
        /// The host's code for the failure, 0 when it gave none.
        /// </summary>
        public int ErrorCode { get; private set; }
        public string ErrorString { get; private set; }
        public TransactionErrorSourceType ErrorSource { get; private set; }
        public object Data { get; protected set; }

        /// <summary>
        /// The request to send; throws when the local side can't make it.
        /// </summary>
        internal abstract JsonObject Request();

        /// <summary>
        /// Takes the answer to a request that succeeded.
        /// </summary>
        internal virtual void Answered(JsonObject answer)
        {
        }

        internal void Reset()
        {
            Error = false;
            ErrorCode = 0;
            ErrorString = null;
            ErrorSource = TransactionErrorSourceType.None;
            Data = null;
        }

        internal void Complete(JsonObject answer)
        {
            if (answer["error"] != null)
            {
                Fail((string)answer["error"], Enum.TryParse((string)answer["source"], out TransactionErrorSourceType source) ? source : TransactionErrorSourceType.Host);
                ErrorCode = (int?)answer["code"] ?? 0;
                return;
            }
            try
            {
                Answered(answer);
            }
            catch (Exception e)
            {
                Fail(e.Message, TransactionErrorSourceType.Local);
            }
        }

        internal void Fail(string text, TransactionErrorSourceType source)
        {
            Error = true;
            ErrorString = text;
            ErrorSource = source;
        }
    }

    /// <summary>
    /// A transaction on a file of the host or of the central unit the sequence targets.
    /// </summary>
    public abstract class FileTran : Transaction
    {
        protected FileTran(string remotePath, string localPath)
        {
            RemotePath = remotePath;
            LocalPath = localPath;
        }

        public string RemotePath { get; }
        public string LocalPath { get; }

        protected JsonObject Request(string op)
        {
            return new JsonObject { ["op"] = op, ["path"] = RemotePath };
        }
    }

    /// <summary>
    /// Copies a remote file into LocalPath.
    /// </summary>
    public class RecvFile : FileTran
    {
        public RecvFile(string remotePath, string localPath) : base(remotePath, localPath)
        {
        }

        internal override JsonObject Request()
        {
            return Request("file.recv");
        }

        internal override void Answered(JsonObject answer)
        {
            File.WriteAllBytes(LocalPath, Convert.FromBase64String((string)answer["data"]));
        }
    }

    /// <summary>
    /// Copies LocalPath to the remote file, creating or replacing it.
    /// </summary>
    public class SendFile : FileTran
    {
        public SendFile(string remotePath, string localPath) : base(remotePath, localPath)
        {
        }

        internal override JsonObject Request()
        {
            var request = Request("file.send");
            request["data"] = Convert.ToBase64String(File.ReadAllBytes(LocalPath));
            return request;
        }
    }

    /// <summary>
    /// Lists a remote folder; Data is the ELnFileData[] of its entries.
    /// </summary>
    public class FileList : FileTran
    {
        public FileList(string remoteDir) : base(remoteDir, null)
        {
        }

        internal override JsonObject Request()
        {
            return Request("file.list");
        }

        internal override void Answered(JsonObject answer)
        {
            Data = answer["files"].AsArray().Select(f => new ELnFileData
            {
                name = (string)f["name"],
                size = (uint)f["size"],
                Directory = (bool)f["dir"]
            }).ToArray();
        }
    }

    public class FileRemove : FileTran
    {
        public FileRemove(string remotePath) : base(remotePath, null)
        {
        }

        internal override JsonObject Request()
        {
            return Request("file.remove");
        }
    }

    /// <summary>
    /// The CRC-32 of a remote file, the same as CRC32.Compute gives for its bytes.
    /// </summary>
    public class FileCRC : FileTran
    {
        public FileCRC(string remotePath) : base(remotePath, null)
        {
        }

        public uint Crc { get; private set; }

        internal override JsonObject Request()
        {
            return Request("file.crc");
        }

        internal override void Answered(JsonObject answer)
        {
            Crc = (uint)answer["crc"];
        }
    }
}
