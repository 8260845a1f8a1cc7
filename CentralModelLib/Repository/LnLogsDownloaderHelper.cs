/*
 * Downloads the device's log files from /log/ and joins them into one local file through a chain
 * of protocol sequences, each started from the previous one's callback. It writes byte 1 to
 * /log/.lock, polls that file every second until it reads back with a leading 1, lists /log/,
 * receives each eligible file into a temp file, then writes byte 0 to /log/.lock. Only when that
 * last send succeeds and no step after the lock failed are the files merged, highest number first,
 * into the target path. Every end goes through Done, which deletes the temp files and reports one
 * bool.
 */
using NLog;
using pclibCS.External;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using System;
using System.Collections.Generic;
using System.IO;

using SharedStrings;

namespace CentralModelLib.Repository
{
    public class LnLogsDownloaderHelper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept in a field so Locked can cancel the polling once the lock is seen.
        /// </summary>
        private PeriodicSequence _waitForLockSeq;

        private Action<bool> _done;
        
        private FileInfo _lockFile;
        private List<LogFile> _logFiles;
        private string _logFile;
        
        /// <summary>
        /// One-based counter shown in the busy text as the file being downloaded; reset at each
        /// LoadFromDevice.
        /// </summary>
        private int _actFile;

        /// <summary>
        /// Set by any failure after the lock was taken, so Unlock still runs but LockDone reports
        /// false.
        /// </summary>
        private bool _errorAfterLock;

        private class LogFile
        {
            public FileInfo LocalFile;
            public string RemoteFile;
            public uint Size;
        }

        /// <summary>
        /// Raised with the second argument of the download sequence's progress callback and that
        /// sequence's current busy text.
        /// </summary>
        public event Action<int, string> Progress;

        public Tunnel TargetTunnel { get; set; }
        public uint? TargetId { get; set; }

        /// <summary>
        /// _logFiles is null when a failure comes before ListDone, hence the null-conditional call.
        /// </summary>
        private void Done(bool val)
        {
            // The lock file and the per-file copies belong to this download only.
            _lockFile.Delete();
            _logFiles?.ForEach(log => log.LocalFile.Delete());
            if (_done != null)
                _done(val);
        }

        /// <summary>
        /// Returns false without calling done when the lock byte cannot be written locally; true
        /// means the chain has started and its outcome arrives through Done.
        /// </summary>
        public bool LoadFromDevice(string logFile, Action<bool> done)
        {
            _done = done;

            _actFile = 1;
            _errorAfterLock = false;

            _lockFile = new FileInfo(Path.GetTempFileName()); _lockFile.Attributes = FileAttributes.Temporary;
            _logFile = logFile;

            Sequence seq = new Sequence(true, LockFileSent);
            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;
            // Busy text shows step 1 of 5; the later stages use steps 2 to 5 in the same format.
            seq.BusyString = string.Format(Resources.LnLogsDownloadStep, 1, 5);
            Stream stream = null;
            BinaryWriter writer = null;
            try
            {
                stream = new FileStream(_lockFile.FullName, FileMode.Create, FileAccess.Write);
                writer = new BinaryWriter(stream);
                writer.Write((byte)1);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (writer != null) { writer.Close(); writer.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }            
            }

            seq.Add(new SendFile("/log/.lock", _lockFile.FullName));

            seq.Start();
            return true;
        }

        private void LockFileSent(TransactionCollBase coll)
        {            
            if (!coll.Success)
            {
                Done(false);
                return;
            }

            // Re-reads /log/.lock every 1000 ms; Locked runs after each read and decides whether
            // to continue.
            this._waitForLockSeq = new PeriodicSequence(true, 1000, Locked);
            this._waitForLockSeq.TargetId = TargetId;
            this._waitForLockSeq.Tunnel = TargetTunnel;
            this._waitForLockSeq.BusyString = string.Format(Resources.LnLogsDownloadStep, 2, 5);
          
            this._waitForLockSeq.Add(new RecvFile("/log/.lock", _lockFile.FullName));
            this._waitForLockSeq.Start();
        }

        private void Locked(TransactionCollBase coll)
        {                     
            if (!coll.Success)
            {
                Done(false);
                return;
            }

            Stream stream = null;
            BinaryReader reader = null;

            try
            {                
                stream = new FileStream(_lockFile.FullName, FileMode.Open, FileAccess.Read);

                // Only a file longer than one byte whose first byte is 1 moves on to the listing;
                // anything else waits for the next poll.
                if (stream.Length > 1)
                {
                    reader = new BinaryReader(stream);
                    if (reader.ReadByte() == 1)
                    {
                        _waitForLockSeq.Cancel();
                       
                        Sequence seq2 = new Sequence(true, ListDone);
                        seq2.TargetId = TargetId;
                        seq2.Tunnel = TargetTunnel;
                        seq2.BusyString = string.Format(Resources.LnLogsDownloadStep, 3, 5);
                        seq2.Add(new FileList("/log/"));
                        seq2.Start();
                    }
                }
            }
            catch
            {
                Done(false);
                return;
            }
            finally
            {
                if (reader != null) { reader.Close(); reader.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }
            }
        }

        private void ListDone(TransactionCollBase coll)
        {
            if (!coll.Success)
            {
                _errorAfterLock = true;
                this.Unlock();
                return;
            }

            // Data must be an ELnFileData[]; any other type reads as null and is handled like an
            // empty listing, which still unlocks.
            ELnFileData[] data = ((FileList)((TransactionsColl)coll).Transactions[0]).Data as ELnFileData[];
            
            if (data == null || data.Length == 0)
            {
                _errorAfterLock = true;
                this.Unlock();
                return;
            }

            Sequence seq = null;

            // The two callbacks refresh the busy text per transaction and forward progress; seq is
            // declared first so the lambdas can refer to it.
            seq = new Sequence(true, FilesDownloaded, (Transaction tran, bool error, TransactionErrorSourceType source) =>
           {
               // With 3 files the text starts at file 1 of 3 and advances by one each time this
               // callback runs.
               seq.BusyString = string.Format(Resources.LnLogsDownloadStep, 4, 5) + string.Format(Resources.LnLogsDownloadFile, _actFile++, seq.Transactions.Count);
           }, (a, b) =>
          {
              if (Progress != null)
                  Progress(b, seq.BusyString);
          });

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            _logFiles = new List<LogFile>();
            foreach (ELnFileData fileInfo in data)
            {
                // Skips names starting with '.', which covers the .lock file itself, zero sizes
                // and files flagged corrupt.
                if (fileInfo.name.StartsWith(".") || fileInfo.size <= 0 || (fileInfo.attributes & (uint)eAttrib.eAttrCorrupt) != 0)
                    continue;
                                                                    
                _logFiles.Add(new LogFile
                {
                    Size = fileInfo.size,
                    LocalFile = new FileInfo(Path.GetTempFileName()),
                    RemoteFile = "/log/" + fileInfo.name
                });

                seq.Add(new RecvFile(_logFiles[_logFiles.Count-1].RemoteFile, _logFiles[_logFiles.Count - 1].LocalFile.FullName));
            }

            // Finding no eligible file counts as an error after the lock, so the unlock still
            // runs.
            if (seq.Transactions.Count == 0)
            {
                logger.Error("no log files were found.");
                
                _errorAfterLock = true;
                this.Unlock();
                return;
            }

            seq.BusyString = string.Format(Resources.LnLogsDownloadStep, 4, 5) + string.Format(Resources.LnLogsDownloadFile, _actFile++, seq.Transactions.Count);
            seq.Start();
        }

        private void FilesDownloaded(TransactionCollBase coll)
        {
            if (!coll.Success)
            {
                // Only the first failed transaction's code and text are logged.
                int errorCode = 0;
                string errorString = "";
                foreach (Transaction tran in ((TransactionsColl)coll).Transactions)
                {
                    if (tran.Error)
                    {
                        errorCode = tran.ErrorCode;
                        errorString = tran.ErrorString;
                        break;
                    }
                }
                logger.Error("error '{0},{1}' while downloading logs", errorCode, errorString);

                _errorAfterLock = true;
            }
            
            // Runs on success and failure alike, so byte 0 is sent back to /log/.lock either way.
            this.Unlock();
        }

        private void Unlock()
        {
            Stream stream = null;
            BinaryWriter writer = null;

            try
            {
                // FileMode.Create truncates the local lock copy, so the sent file holds just the
                // byte 0.
                stream = new FileStream(_lockFile.FullName, FileMode.Create, FileAccess.ReadWrite);
                writer = new BinaryWriter(stream);
                writer.Write((byte)0);
                writer.Close();
                stream.Close();

                Sequence seq = new Sequence(true, LockDone);

                seq.TargetId = TargetId;
                seq.Tunnel = TargetTunnel;

                seq.Add(new SendFile("/log/.lock", _lockFile.FullName));
                seq.BusyString = string.Format(Resources.LnLogsDownloadStep, 5, 5);
                seq.Start();
            }
            catch
            {
                Done(false);
                return;
            }
            finally
            {
                if (writer != null) { writer.Close(); writer.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }
            }
        }
              

        private void LockDone(TransactionCollBase coll)
        {
            // A failure recorded before the unlock wins even when the unlock itself succeeded.
            if (_errorAfterLock)
            {
                Done(false);
                return;
            }

            if (!coll.Success)
            {
                Done(false);
                return;
            }

            // Orders by the number between '_' and '.', highest first. Example: "/log/ln_3.log"
            // splits to "/log/ln", "3", "log", so against "/log/ln_12.log" the 12 file comes
            // first. Names not splitting into three parts compare equal, and a number that fails
            // to parse counts as 0.
            _logFiles.Sort((l1, l2) =>
            {
                string[] parts1 = l1.RemoteFile.Split(new char[] { '_', '.' });
                string[] parts2 = l2.RemoteFile.Split(new char[] { '_', '.' });

                if (parts1.Length == 3 && parts2.Length == 3)
                {
                    int id1 = 0, id2 = 0;

                    int.TryParse(parts1[1], out id1);
                    int.TryParse(parts2[1], out id2);

                    return id2.CompareTo(id1);
                }

                return 0;
            });

            // The lock has already been released, so a failure here only ends in Done(false).
            Stream stream = null;
            BinaryWriter writer = null;
            Stream stream2 = null;
            BinaryReader reader = null;

            try
            {
                // FileMode.Create overwrites any existing target; each file's bytes are appended
                // whole in the sorted order.
                stream = new FileStream(_logFile, FileMode.Create, FileAccess.ReadWrite);
                writer = new BinaryWriter(stream);
                foreach (LogFile log in _logFiles)
                {
                    stream2 = new FileStream(log.LocalFile.FullName, FileMode.Open);
                    reader = new BinaryReader(stream2);
                    writer.Write(reader.ReadBytes((int)stream2.Length));
                    reader.Close();
                    reader.Dispose();
                    stream2.Close();
                    stream2.Dispose();
                }
            }
            catch
            {
                Done(false);
                return;
            }
            finally
            {
                if (writer != null) { writer.Close(); writer.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); }
                if (reader != null) { reader.Close(); reader.Dispose(); }
                if (stream2 != null) { stream2.Close(); stream2.Dispose(); }
            }

            // The local copies are deleted after a successful merge; Done deletes them on the other
            // paths.
            foreach (LogFile log in _logFiles)
            {
                try
                {
                    File.Delete(log.LocalFile.FullName);
                }
                catch { }
            }
    
            Done(true);
        }
    }
}
