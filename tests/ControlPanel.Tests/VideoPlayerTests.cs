/*
 * Tests the External video player wrappers against a temporary folder holding two files. For each
 * test, the constructor writes the files and opens the folder with a callback that queues every
 * reported frame index. Dispose closes the player and deletes the folder. Tests read delivered
 * frames back through Take, so frame order is checked as well as return values.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using pclibCS.External;
using Xunit;
using static L8VideoPlayer.External;

namespace ControlPanel.Tests
{
    /// <summary>
    /// External's wrappers over the stand-in player. VideoPlayerOpen needs a WPF Dispatcher, so the
    /// folder is opened through EntryPoints with a frame callback of the test's own.
    /// </summary>
    public sealed class VideoPlayerTests : IDisposable
    {
        private delegate void FrameFunc(ELnRet status, int frameIdx, IntPtr frame, int width, int height);

        private static readonly DateTime Created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
        private readonly BlockingCollection<int> _frames = new BlockingCollection<int>();
        /// <summary>
        /// Held in a field because GetFunctionPointerForDelegate does not keep the delegate alive,
        /// and the player calls it after the constructor returns.
        /// </summary>
        private readonly FrameFunc _clbk;

        public VideoPlayerTests()
        {
            File.WriteAllBytes(Path.Combine(_dir, "a.vid"), new byte[] { 9 });
            // A fixed write time lets the enumeration test compare created_time with a known
            // value.
            File.SetLastWriteTimeUtc(Path.Combine(_dir, "a.vid"), Created);
            File.WriteAllBytes(Path.Combine(_dir, "b.vid"), Enumerable.Range(0, 70).Select(i => (byte)i).ToArray());
            _clbk = (status, frameIdx, frame, width, height) => _frames.Add(frameIdx);
            Assert.Equal(ELnRet.LN_OK, EntryPoints.VideoPlayerOpen(_dir, Marshal.GetFunctionPointerForDelegate(_clbk)));
        }

        public void Dispose()
        {
            EntryPoints.VideoPlayerClose();
            Directory.Delete(_dir, true);
        }

        private int[] Take(int count)
        {
            // Each TryTake waits up to 5000 ms, so a frame that never arrives fails the assert
            // rather than blocking the test.
            return Enumerable.Range(0, count).Select(_ => { Assert.True(_frames.TryTake(out var f, 5000)); return f; }).ToArray();
        }

        [Fact]
        public void TheArchivesAreTheFilesOfTheOpenedFolder()
        {
            var archives = VideoPlayerEnumerateArchive();
            // Archives are expected in name order, with size equal to the file length in bytes.
            Assert.Equal(new[] { (0, "a.vid", 1u), (1, "b.vid", 70u) }, archives.Select(a => (a.index, a.name, a.size)));
            Assert.Equal(new DateTimeOffset(Created).ToUnixTimeSeconds(), archives[0].created_time);
        }

        [Fact]
        public void AnArchiveAndAFileArePlayedPausedResumedSoughtAndStopped()
        {
            int frames = 0;
            // Index 1 is b.vid; the test expects it to report three frames, delivered as indices 0
            // to 2.
            Assert.True(VideoPlayerPlay(1, 100, ref frames));
            Assert.Equal(3, frames);
            Assert.Equal(new[] { 0, 1, 2 }, Take(3));

            Assert.True(VideoPlayerPause());
            Assert.True(VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E.LN_VIDEO_SEEK_TYPE_END, 1));
            Assert.True(VideoPlayerSetFps(50));
            Assert.True(VideoPlayerResume());
            Assert.Equal(new[] { 1, 2 }, Take(2));
            Assert.True(VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E.LN_VIDEO_SEEK_TYPE_OFFSET, -1));
            Assert.Equal(2, Take(1)[0]);
            Assert.True(VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E.LN_VIDEO_SEEK_TYPE_BEGIN, 2));
            Assert.Equal(2, Take(1)[0]);

            Assert.True(VideoPlayerStop());
            // Once stopped, nothing is playing, so pausing is expected to fail.
            Assert.False(VideoPlayerPause());
            Assert.True(VideoPlayerPlay("a.vid", 100, ref frames));
            Assert.Equal(1, frames);
            Assert.Equal(0, Take(1)[0]);
        }

        [Fact]
        public void AnUnknownArchiveFailsToPlay()
        {
            int frames = 0;
            // Only indices 0 and 1 exist, so 2 must be rejected.
            Assert.False(VideoPlayerPlay(2, 100, ref frames));
        }
    }
}
