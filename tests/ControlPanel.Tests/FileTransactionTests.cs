/*
 * Exercises the client protocol's file transactions against a test host, run as a Sequence. The
 * transactions send, receive, list, CRC-check and remove files in a unit's folder, and the second
 * test checks how a sequence reports a failed step. The Run helper builds each sequence with a
 * done callback, adds the transactions in order, starts it on the client's UI thread and waits
 * until the callback has fired once. After that, each transaction's result can be read by its
 * index in the sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using pclibCS.External;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using Xunit;

namespace ControlPanel.Tests
{
    public class FileTransactionTests
    {
        [Fact]
        public void ACentralUnitsFilesAreSentReceivedListedCheckedAndRemoved()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                // Unit 7's files live under the host's units folder. The "old" subfolder gives the
                // listing below a directory entry.
                var unit = Path.Combine(host.Host.UnitsFolder, "7");
                Directory.CreateDirectory(Path.Combine(unit, "usr", "voice", "old"));
                var local = Path.GetTempFileName();
                var back = Path.GetTempFileName();
                File.WriteAllText(local, "123456789");

                // TargetId 7 sends every transaction to unit 7. The relative "proc/time" and the
                // absolute "/proc/time" name the same file, which the received copy matching the
                // sent one shows.
                var seq = Run(client, done => new Sequence(true, done, null, null, client.Protocol) { TargetId = 7 },
                    new SendFile("proc/time", local), new RecvFile("/proc/time", back), new SendFile("/usr/voice/0.wav", local),
                    new FileList("/usr/voice/"), new FileCRC("/proc/time"));
                Assert.True(seq.Success);
                Assert.Equal("123456789", File.ReadAllText(back));
                // Listing entries come back as name, size and directory flag: the 9-byte wav file,
                // then the "old" folder with size 0.
                Assert.Equal(new[] { ("0.wav", 9u, false), ("old", 0u, true) },
                    ((ELnFileData[])seq.Transactions[3].Data).Select(f => (f.name, f.size, f.Directory)));
                // The CRC the unit reports must equal CRC32 of the local file, the same 9 bytes
                // that were sent to /proc/time.
                var crc = ((FileCRC)seq.Transactions[4]).Crc;
                using (var stream = File.OpenRead(local))
                    Assert.Equal(CRC32.Compute(stream), crc);

                // Through the unit's tunnel, with the doubled slash the voice messages are removed with.
                seq = Run(client, done => new Sequence(true, done, null, null, client.Protocol) { Tunnel = new Tunnel(7) },
                    new FileRemove("/usr/voice//0.wav"));
                Assert.True(seq.Success);
                Assert.False(File.Exists(Path.Combine(unit, "usr", "voice", "0.wav")));
                // Removing the wav file leaves the file sent earlier in place.
                Assert.True(File.Exists(Path.Combine(unit, "proc", "time")));
                File.Delete(local);
                File.Delete(back);
            }
        }

        [Fact]
        public void AFailedTransactionIsFlaggedAndTheOnesAfterItStillRun()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var local = Path.GetTempFileName();
                var calls = new List<string>();
                // The error callback records the error flag and its source, and the progress
                // callback records the percentage after each transaction. With three transactions,
                // progress steps by thirds: 33, 66, 100.
                var seq = Run(client, done => new Sequence(true, done, (t, error, source) => calls.Add(error + " " + source),
                        (t, percent) => calls.Add(percent + "%"), client.Protocol),
                    new RecvFile("/no/such.file", local), new SendFile("/x", local + ".missing"), new RecvFile("act_version.ver", local));

                // One failure makes the whole sequence unsuccessful, yet every transaction still
                // runs. The calls show a Host error for the missing remote file, a Local error for
                // the missing local file to send, then no error.
                Assert.False(seq.Success);
                var missing = seq.Transactions[0];
                Assert.True(missing.Error);
                Assert.Contains("/no/such.file", missing.ErrorString);
                Assert.NotEqual(0, missing.ErrorCode);
                Assert.Equal(new[] { "True Host", "33%", "True Local", "66%", "False None", "100%" }, calls);
                // The third transaction received act_version.ver over the temp file, and the
                // file's first line is the version constant.
                Assert.Equal(L8Version.L8Version.Version5, File.ReadAllLines(local)[0]);
                File.Delete(local);
            }
        }

        /// <summary>
        /// Runs the transactions in the sequence made with the given done callback, and waits for
        /// its end.
        /// </summary>
        private static Sequence Run(TestClient client, Func<Action<TransactionCollBase>, Sequence> create, params Transaction[] transactions)
        {
            // The wait ends when the count is exactly 1.
            var done = 0;
            var sequence = create(c => done++);
            foreach (var transaction in transactions)
                sequence.Add(transaction);
            // Start runs on the client's UI thread, while the calling thread polls the count
            // through WaitFor until the sequence ends.
            client.Ui.Run(sequence.Start);
            client.Ui.WaitFor(() => done == 1);
            return sequence;
        }
    }
}
