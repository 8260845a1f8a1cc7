/*
 * Keeps the current list of decoded log records for one unit and tells subscribers when it
 * changes. Records come from a download over the target tunnel into a temp file, from one
 * user-chosen file, or from several files concatenated. Each load decodes a file into LnLogRecord
 * objects and compares them with the previous list. When the lists differ it raises the cleared
 * event, and it always then raises the added event with the full new list. A minute timer repeats
 * the download while the unit stays connected and idle, and a file watcher reloads an opened file
 * when its size changes.
 */
using AppLib;
using CentralModelLib.Model;
using pclibCS;
using pclibCS.External;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;

namespace CentralModelLib.Repository
{
    public class LnLogsRepository : RepositoryBaseLazy
    {
        public event EventHandler<LnLogsAddedEventArgs> LnLogRecordsAdded;
        public event EventHandler<EventArgs> LnLogRecordsCleared;

        /// <summary>
        /// Path of the file the current records came from; null means nothing is open, which Opened
        /// reports.
        /// </summary>
        private string _actLogFilename;
        /// <summary>
        /// Size of that file when it was set, or -1 if it could not be read; FileChanged compares
        /// against it to skip events that leave the size unchanged.
        /// </summary>
        private long _actLogFileSize;
        private string[] _actLogFilenames;

        internal const string _liftfmtStringsFileName = "ln_log_messages.ini";

        /// <summary>
        /// True when _actLogFilename is a downloaded temp file that SetActLogFileName must delete
        /// once another file replaces it.
        /// </summary>
        private bool _deleteActLog;
        private bool ready = false;
        /// <summary>
        /// False while a download is in flight; the timer skips its download then, and IsProcessing
        /// reports the inverse.
        /// </summary>
        private bool transactionIdle = true;
        public bool Opened { get { return _actLogFilename != null; } }

        private System.IO.FileSystemWatcher _fileWatcher;
        private LnMain _lnMain;

        public LnLogsRepository(LnMain lnMain)
        {
            Logs = new List<LnLogRecord>();
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            transactionIdle = true;
            _lnMain = lnMain;
        }

        /// <summary>
        /// The interval is in milliseconds, so one tick per minute; Elapsed runs on a thread-pool
        /// thread.
        /// </summary>
        public Timer timer = new Timer(60000);

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Once the unit is disconnected the timer stops itself rather than ticking idly.
            if (_lnMain.IsConnected)
            {
                if (transactionIdle)
                {
                    LoadFromDevice(null);
                }
            }
            else
            {
                timer.Stop();
            }
        }

        public List<LnLogRecord> Logs { get; private set; }

        public override bool Ready => ready;

        public override bool IsProcessing()
        {
            return !transactionIdle;
        }

        /// <summary>
        /// Loads actual logs from unit over the target tunnel into a temporary file.
        ///
        /// Is called manually or by timer while logger is connected to unit. If so timer calls this function every minute.
        ///
        /// | Parameter | Informations   | Usuall value                |
        /// |------------|-----------------|----------------|
        /// | done          | Invoking callback designed by programer using this function. In this way programmer gets result of this operation | null or some function callback for now |
        /// </summary>
        public bool LoadFromDevice(Action<bool> done)
        {
            LnLogsDownloaderHelper downloader = new LnLogsDownloaderHelper();

            // GetTempFileName creates an empty file; failure paths below delete it, while success
            // hands it to SetActLogFileName, which deletes it once it is replaced.
            string tempFile = Path.GetTempFileName();

            transactionIdle = false;

            downloader.TargetTunnel = TargetTunnel;
            downloader.TargetId = TargetId;

            // The callback may run after this method returns; idle is restored only after done has
            // run, so a timer tick during the callback still sees a busy transaction.
            var ret = downloader.LoadFromDevice(tempFile, (b) =>
            {
                if (b)
                {
                    this.SetActLogFileName(tempFile, true);
                    this.FillLogs();
                }
                else
                {
                    File.Delete(tempFile);
                }

                done?.Invoke(b);

                transactionIdle = true;
            });

            // When the downloader reports failure up front, the busy flag and temp file are
            // restored here.
            if (!ret)
            {
                transactionIdle = true;
                File.Delete(tempFile);
            }

            return ret;
        }

        protected override void LoadFromDeviceImpl(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            throw new NotSupportedException();
        }

        public override void SaveToDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            throw new NotSupportedException();
        }

        public override bool SaveToFile(string fileName)
        {
            try
            {
                if (this.Opened)
                {
                    System.IO.File.Copy(_actLogFilename, fileName, true);
                }
            }
            catch
            {
                return false;
            }
            // False when no file is open or the copy fails.
            return this.Opened;
        }

        public override bool LoadFromFile(string fileName)
        {
            // Decoded here only to check that the file is readable; FillLogs decodes it again from
            // the stored path.
            LnLogMsg[] logs = Externals.DecodeLogFromFile(fileName, _liftfmtStringsFileName);

            if (logs != null)
            {
                SetActLogFileName(fileName, false);
                this.FillLogs();
                ready = true;
            }

            // Set after SetActLogFileName, which drops the watcher when a downloaded log is
            // replaced; otherwise later loads keep watching the first path.
            if (_fileWatcher == null && !string.IsNullOrEmpty(fileName))
                SetFileWatcher(fileName);

            return logs != null;
        }

        public bool LoadFromFiles(string[] fileNames)
        {
            // A single file takes the LoadFromFile path, so it gets a watcher and becomes the
            // current file; several files do neither.
            if (fileNames.Count() == 1)
                return this.LoadFromFile(fileNames[0]);

            // Becomes true if at least one file decodes; files that fail are skipped, and records
            // are appended in the order of fileNames.
            bool ret = false;
            _actLogFilenames = fileNames;

            List<LnLogRecord> logs = new List<LnLogRecord>();

            foreach (string fileName in fileNames)
            {
                LnLogMsg[] msgs = Externals.DecodeLogFromFile(fileName, _liftfmtStringsFileName);

                if (msgs != null)
                {
                    logs.AddRange(this.FillLogs(msgs));
                    ready = true;
                    ret = true;
                }
            }

            if (!MergeLogs(this.Logs, logs)) this.ClearLogs();
            this.Logs = logs;
            this.OnLogRecordsAdded(this.Logs);

            return ret;
        }

        /// <summary>
        /// It only compares and merges nothing: true when both lists have equal length and every
        /// pair at the same index matches on time, message, level and group id. Example: old [a,b]
        /// and new [a,b,c] fail the count check, so subscribers get a clear followed by all three
        /// records.
        /// </summary>
        private bool MergeLogs(List<LnLogRecord> old_logs, List<LnLogRecord> new_logs)
        {
            if (old_logs.Count != new_logs.Count)
                return false;

            for (int i = 0; i < old_logs.Count; i++)
            {
                if (old_logs[i].TimeProp.CompareTo(new_logs[i].TimeProp) != 0
                    || old_logs[i].MessageProp.CompareTo(new_logs[i].MessageProp) != 0
                    || old_logs[i].LevelProp.CompareTo(new_logs[i].LevelProp) != 0
                    || old_logs[i].GroupIdProp.CompareTo(new_logs[i].GroupIdProp) != 0)
                    return false;
            }

            return true;
        }

        private void FillLogs()
        {
            List<LnLogRecord> logs = this.FillLogs(Externals.DecodeLogFromFile(_actLogFilename, _liftfmtStringsFileName));

            // The added event carries the whole list, not only new records; the cleared event
            // before it tells subscribers to drop what they showed whenever the list differs.
            if (!MergeLogs(this.Logs, logs)) this.ClearLogs();
            this.Logs = logs;
            this.OnLogRecordsAdded(this.Logs);
        }

        private void ClearLogs()
        {
            this.OnLogRecordsCleared();
        }

        private void OnLogRecordsAdded(List<LnLogRecord> logs)
        {
            LnLogRecordsAdded?.Invoke(this, new LnLogsAddedEventArgs(logs));
        }

        private void OnLogRecordsCleared()
        {
            LnLogRecordsCleared?.Invoke(this, new EventArgs());
        }

        private List<LnLogRecord> FillLogs(LnLogMsg[] logs)
        {
            List<LnLogRecord> list = new List<LnLogRecord>();
            if (logs != null)
            {
                foreach (LnLogMsg msg in logs)
                {
                    list.Add(new LnLogRecord(msg));
                }
            }
            return list;
        }

        private void SetActLogFileName(string fileName, bool delete)
        {
            // Only a file marked as downloaded is deleted, and its watcher is removed first; a
            // file the user opened is not deleted here.
            if ((_deleteActLog) && (!string.IsNullOrEmpty(_actLogFilename)))
            {
                if (_fileWatcher != null) this.RemoveFileWatcher();
                try
                {
                    System.IO.File.Delete(_actLogFilename);
                }
                catch { }
            }

            _actLogFilename = fileName;
            // A null path, as passed by Dispose, makes FileInfo throw, so the size becomes -1.
            _actLogFileSize = GetFileSize(fileName);
            _deleteActLog = delete;
        }

        private long GetFileSize(string path)
        {
            long size = 0;
            try
            {
                size = (new System.IO.FileInfo(path)).Length;
            }
            catch
            {
                size = -1;
            }
            return size;
        }

        private void SetFileWatcher(string path)
        {
            if (!System.IO.File.Exists(path)) return;
            // Watches only this one file name in its directory, for renames and size changes.
            if (_fileWatcher == null) _fileWatcher = new FileSystemWatcher();
            _fileWatcher.Path = System.IO.Path.GetDirectoryName(path);
            _fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size;
            _fileWatcher.Filter = System.IO.Path.GetFileName(path);
            _fileWatcher.Changed += new System.IO.FileSystemEventHandler(FileChanged);
            _fileWatcher.EnableRaisingEvents = true;
        }

        private void RemoveFileWatcher()
        {
            _fileWatcher.EnableRaisingEvents = false;
            _fileWatcher.Changed -= new System.IO.FileSystemEventHandler(FileChanged);
            _fileWatcher.Dispose();
            _fileWatcher = null;
        }

        private void FileChanged(object source, FileSystemEventArgs e)
        {
            // Reloading updates _actLogFileSize through SetActLogFileName, so further events that
            // report the same size are ignored.
            if (_actLogFileSize != GetFileSize(e.FullPath))
                this.LoadFromFile(e.FullPath);
        }

        public override void Reset()
        {
            // Subscribers are told to clear, but the Logs list itself keeps its records.
            ClearLogs();
            ready = false;

            base.Reset();
        }

        public override void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            if (_fileWatcher != null) this.RemoveFileWatcher();
            // Deletes a downloaded temp file; a user-opened file is kept.
            SetActLogFileName(null, false);
        }
    }
}
