/*
 * Builds a zip diagnostic package from files fetched off the device, then adds the device log to
 * the same archive. ReadFromDevice gives every FileDef a temp local path, receives them all in one
 * Sequence, writes an entry for each successful transfer, and deletes the temp files. The caller's
 * done callback is reached through DownloadLogs.
 */
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using System;
using System.IO;
using Telerik.Windows.Zip;

namespace CentralModelLib.Repository
{
    public class DiagPackageRepository
    {
        /// <summary>
        /// ReadFromDevice overwrites localFileName with a temp path, so any value the caller set is
        /// discarded.
        /// </summary>
        public class FileDef
        {
            public String remoteFileName;
            public String localFileName;

            public FileDef(string remoteFileName, string localFileName)
            {
                this.remoteFileName = remoteFileName;
                this.localFileName = localFileName;
            }
        }

        private FileDef[] fileDefs;

        /// <summary>
        /// Returns LoadFromDevice's result immediately. The callback runs later, and on success
        /// appends the log to an existing package. The temp log is deleted either way, and then
        /// done receives the download result.
        /// </summary>
        private bool DownloadLogs(string packageFileName, Action<bool> done)
        {
            LnLogsDownloaderHelper llh = new LnLogsDownloaderHelper();
            string tmp = Path.GetTempFileName();
            return llh.LoadFromDevice(tmp, (b) =>
            {
                if (b)
                {
                    // OpenOrCreate with Update mode keeps the entries ReadFromDevice already wrote
                    // and adds /log/ln_log.log to them.
                    using (var fs = new FileStream(packageFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        using (var zipArchive = new ZipArchive(fs, ZipArchiveMode.Update, false, System.Text.Encoding.ASCII))
                        {
                            using (var zipA = zipArchive.CreateEntry(@"/log/ln_log.log"))
                            {
                                using (FileStream a = new FileStream(tmp, FileMode.Open))
                                {
                                    a.CopyTo(zipA.Open());
                                }
                            }
                        }
                }
                try
                {
                    // The temp log file is removed whatever the result. Delete errors are ignored.
                    File.Delete(tmp);
                }
                catch { }
                if (done != null)
                    done(b);
            });
        }

        public void ReadFromDevice(FileDef[] fileDefs, String fileName, Action<bool> done)
        {
            this.fileDefs = fileDefs;
            // FileMode.Create overwrites any existing package. Each entry is named by its remote
            // path, and failed transfers get no entry but still have their temp files deleted.
            Sequence fcseq = new Sequence(false, (x) =>            {
                using (FileStream fileToCreate = new FileStream(fileName, FileMode.Create))
                using (var zipArchive = new ZipArchive(fileToCreate, ZipArchiveMode.Create, false, System.Text.Encoding.ASCII))
                {
                    foreach (var t in ((Sequence)x).Transactions)
                    {
                        if (!t.Error)
                        {
                            using (var zipA = zipArchive.CreateEntry((t as RecvFile).RemotePath))
                            {
                                using (FileStream a = new FileStream((t as RecvFile).LocalPath, FileMode.Open))
                                {
                                    a.CopyTo(zipA.Open());
                                }
                            }
                        }
                        try
                        {
                            File.Delete((t as RecvFile).LocalPath);
                        }
                        catch { }
                    }
                }
                // If the log download cannot start, done receives false here. Otherwise
                // DownloadLogs calls done later.
                if (!DownloadLogs(fileName, done))
                    if (done != null)
                        done(false);
                   
                return;
            }, null, null, null);
            foreach (FileDef fd in fileDefs)
            {
                fd.localFileName = Path.GetTempFileName();
                fcseq.Add(new RecvFile(fd.remoteFileName, fd.localFileName));
            }
            fcseq.Start();
        }
    }
}
