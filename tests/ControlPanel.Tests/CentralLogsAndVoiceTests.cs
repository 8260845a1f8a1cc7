/*
 * Exercises the log, diagnostic package and voice message repositories over a UnitSession.
 * WriteLogs and Wav put files into the unit's folder, the repositories fetch or push them, and the
 * results are read back from temp files, zips or that folder. Operations that report through a
 * callback are started on unit.Ui and awaited with WaitFor on a result count or flag. Those that
 * return RepositoryResultEventArgs go through unit.Run. The expected log texts are built with
 * Line, the same helper that wrote the records, so they compare exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CentralModelLib.Model;
using CentralModelLib.Repository;
using NAudio.Wave;
using pclibCS.External;
using Xunit;

namespace ControlPanel.Tests
{
    /// <summary>
    /// The log, diagnostic package and voice message jobs on central unit 1. The log viewer's
    /// settings (LnLogsSettingsRepository) hold WPF colours and are checked by reading.
    /// </summary>
    public class CentralLogsAndVoiceTests
    {
        /// <summary>
        /// One LnLogsDownloaderHelper runs four downloads in a row. Each call adds one bool to
        /// results, and the test waits for the count to rise before starting the next.
        /// </summary>
        [Fact]
        public void TheLogsAreDownloadedUnderTheUnitsLockMergedAndPackaged()
        {
            using (var unit = new UnitSession())
            {
                // With no log on the unit the download fails after the lock; the same helper then
                // downloads the logs, and fails (without hanging) on an output path it can't write.
                Directory.CreateDirectory(Path.Combine(unit.Folder, "log"));
                var helper = new LnLogsDownloaderHelper();
                var file = Path.GetTempFileName();
                var results = new List<bool>();
                // The first run finds a log folder with no logs in it and reports false.
                unit.Ui.Run(() => helper.LoadFromDevice(file, results.Add));
                unit.Ui.WaitFor(() => results.Count == 1);
                WriteLogs(unit.Folder);
                // The output path lies below the temp file, which is a file and not a folder, so
                // the path cannot be created. This run must report false and must not hang.
                unit.Ui.Run(() => helper.LoadFromDevice(Path.Combine(file, "none"), results.Add));
                unit.Ui.WaitFor(() => results.Count == 2);
                var progress = new List<int>();
                // Progress is hooked only before the third run, so the 50 and 100 checked below
                // come from the successful run alone.
                helper.Progress += (percent, text) => progress.Add(percent);
                unit.Ui.Run(() => helper.LoadFromDevice(file, results.Add));
                unit.Ui.WaitFor(() => results.Count == 3);
                var lockFile = Path.Combine(unit.Folder, "log", ".lock");
                // The merged file lists the record with the later second first, so "second" comes
                // before "first"; the empty ln_3.log adds nothing.
                Assert.Equal((false, false, true, Line(2, "second") + Line(1, "first")), (results[0], results[1], results[2], File.ReadAllText(file)));
                // After the download the lock file holds a single zero byte; the drop case below
                // waits for it to grow to two bytes.
                Assert.Equal(new byte[] { 0 }, File.ReadAllBytes(lockFile));
                Assert.Equal(new[] { 50, 100 }, progress);

                // A diagnostic package: the files asked for that the unit has, and the merged log.
                unit.Ui.Run(() => new DiagPackageRepository().ReadFromDevice(new[]
                {
                    new DiagPackageRepository.FileDef("/proc/time", null), new DiagPackageRepository.FileDef("/proc/none", null)
                }, file, results.Add));
                // The zip holds only the requested files the unit has: /proc/none is left out
                // without failing the call, and the merged log is added as /log/ln_log.log.
                unit.Ui.WaitFor(() => results.Count == 4);
                using (var archive = ZipFile.OpenRead(file))
                using (var reader = new StreamReader(archive.GetEntry("/log/ln_log.log").Open()))
                {
                    Assert.Equal(new[] { "/proc/time", "/log/ln_log.log" }, archive.Entries.Select(e => e.FullName));
                    Assert.Equal((true, Line(2, "second") + Line(1, "first")), (results[3], reader.ReadToEnd()));
                }

                // The connection drops while the lock is awaited: one failure, and the waiting ends.
                var busy = true;
                // IsBusyChanged is tracked so the test can see that the waiting has ended, not
                // just that a result has arrived.
                unit.Main.IsBusyChanged += b => busy = b;
                unit.Ui.Run(() => helper.LoadFromDevice(file, results.Add));
                // The fifth download counts as waiting on the lock once the lock file has grown to
                // two bytes; only then is the connection dropped.
                unit.Ui.WaitFor(() => File.ReadAllBytes(lockFile).Length == 2);
                unit.Main.Disconnect();
                unit.Ui.WaitFor(() => results.Count == 5 && !busy);
                // results is copied on the dispatcher, where the callbacks add to it, so the five
                // values are read without a concurrent change.
                Assert.Equal(new[] { false, false, true, true, false }, unit.Ui.Run(() => results.ToArray()));
                File.Delete(file);
            }
        }

        /// <summary>
        /// With UnitSession(false) the repository talks to the server and addresses unit 1 through
        /// TargetId.
        /// </summary>
        [Fact]
        public void TheLogViewerReadsAUnitBehindTheServerAndWatchesAnOpenedFile()
        {
            using (var unit = new UnitSession(false))
            {
                WriteLogs(unit.Folder);
                var repo = new LnLogsRepository(unit.Main) { TargetId = 1 };
                // Saving fails before anything has been loaded.
                Assert.False(repo.SaveToFile(Path.Combine(unit.Folder, "saved.log")));
                var cleared = 0;
                repo.LnLogRecordsCleared += (s, e) => cleared++;
                bool? loaded = null;
                unit.Ui.Run(() => repo.LoadFromDevice(b => loaded = b));
                unit.Ui.WaitFor(() => loaded != null);
                Assert.Equal(new[] { "second", "first" }, repo.Logs.Select(l => l.MessageProp));
                // Each load from the device raises LnLogRecordsCleared once, and IsProcessing is
                // false once the callback has run.
                Assert.Equal((ELnLogLevel.Info, (byte)1, 1, false), (repo.Logs[0].LevelProp, repo.Logs[0].GroupIdProp, cleared, repo.IsProcessing()));

                var file = Path.GetTempFileName();
                File.WriteAllText(file, Line(3, "third"));
                // LoadFromFile keeps watching the file: the record appended afterwards appears
                // without another load and brings the count to 2.
                Assert.True(repo.LoadFromFile(file));
                File.AppendAllText(file, Line(4, "fourth"));
                unit.Ui.WaitFor(() => repo.Logs.Count == 2);

                // LoadFromFiles replaces the records with those of both files, in the order the
                // files are given: third and fourth, then first.
                Assert.True(repo.LoadFromFiles(new[] { file, Path.Combine(unit.Folder, "log", "ln_1.log") }));
                Assert.Equal(new[] { "third", "fourth", "first" }, repo.Logs.Select(l => l.MessageProp));
                // The repository is disposed before the file it watches is deleted.
                repo.Dispose();
                File.Delete(file);
            }
        }

        [Fact]
        public void VoiceMessagesAreDownloadedKeptInAFolderUploadedAndDeleted()
        {
            using (var unit = new UnitSession())
            {
                var voice = Path.Combine(unit.Folder, "usr", "voice");
                // Two recordings on the unit, named 0 and m1.
                Wav(Path.Combine(voice, "0.wav"));
                Wav(Path.Combine(voice, "m1.wav"));
                var repo = new UserMsgRepository();
                var changes = new List<string>();
                // Each RepoChanged event records the names of the messages that hold a recording
                // at that moment.
                repo.RepoChanged += (s, e) => changes.Add(Recorded(repo));
                Assert.True(unit.Run(repo.LoadFromDevice).Success);
                // The load raises RepoChanged exactly once, with both recordings already present.
                Assert.Equal(new[] { "0 m1" }, changes);

                var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                // SaveToFile takes a folder path that does not exist yet, since the name is
                // random.
                Assert.True(repo.SaveToFile(folder));
                // A file that is not a recording is put into the folder, and the load below still
                // succeeds.
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
                var copy = new UserMsgRepository();
                Assert.True(copy.LoadFromFile(folder));
                // LoadFromSingleFile puts one WAV into the message named "5". The copy then has 20
                // messages, three of which hold a recording.
                Assert.True(copy.LoadFromSingleFile(Path.Combine(voice, "0.wav"), "5"));
                Assert.Equal(("0 5 m1", 20), (Recorded(copy), copy.Messages.Count));

                // m9.wav is on the unit but not in the copy. After the upload the unit's folder
                // holds exactly the copy's three files, so m9.wav is gone.
                Wav(Path.Combine(voice, "m9.wav"));
                Assert.True(unit.Run(copy.SaveToDevice).Success);
                Assert.Equal(new[] { "0.wav", "5.wav", "m1.wav" }, Directory.GetFiles(voice).Select(Path.GetFileName).Order());
                var results = new List<(bool, string)>();
                for (var i = 1; i <= 2; i++)
                {
                    // Each pass waits for its own result, because i is compared with the count,
                    // before the next delete starts. The second delete finds nothing left and
                    // reports NO_MESSAGES.
                    unit.Ui.Run(() => repo.DeleteAllMsgsInDevice((ok, text) => results.Add((ok, text))));
                    unit.Ui.WaitFor(() => results.Count == i);
                }
                Assert.Equal(new[] { (true, (string)null), (false, UserMsgRepository.NO_MESSAGES) }, results);

                // New clears every recording in the copy.
                copy.New();
                Assert.Equal("", Recorded(copy));
                repo.Dispose();
                copy.Dispose();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The names of the messages that hold a recording.
        /// </summary>
        private static string Recorded(UserMsgRepository repo)
        {
            // A Duration above zero marks a message that holds a recording; the names are joined
            // with single spaces in Messages order.
            return string.Join(" ", repo.Messages.Where(m => m.Duration > TimeSpan.Zero).Select(m => m.Name));
        }

        /// <summary>
        /// A second of silence as an 8 kHz 16-bit mono WAV file.
        /// </summary>
        private static void Wav(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // 16000 bytes make one second at 8000 samples per second and 2 bytes per sample.
            using (var writer = new WaveFileWriter(path, UserMsg.WAVE_FORMAT))
                writer.Write(new byte[16000], 0, 16000);
        }

        /// <summary>
        /// Two logs on the unit in the stand-in decoder's format, and an empty one.
        /// </summary>
        private static void WriteLogs(string unitFolder)
        {
            // CreateDirectory also returns a folder that already exists, so this works after the
            // first test has created the log folder.
            var log = Directory.CreateDirectory(Path.Combine(unitFolder, "log")).FullName;
            File.WriteAllText(Path.Combine(log, "ln_1.log"), Line(1, "first"));
            File.WriteAllText(Path.Combine(log, "ln_2.log"), Line(2, "second"));
            // The empty ln_3.log shows that a log without records adds nothing to the merged
            // output.
            File.WriteAllText(Path.Combine(log, "ln_3.log"), "");
        }

        private static string Line(int second, string text)
        {
            // Builds one tab-separated record whose timestamp ends in the given second, so a
            // larger second means a later record. Only one digit fits, so the argument must be 0
            // to 9.
            return "2026-01-01 10:00:0" + second + ".000\t2\t1\t" + text + "\n";
        }
    }
}
