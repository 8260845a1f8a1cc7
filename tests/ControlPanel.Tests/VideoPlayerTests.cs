using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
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
        private readonly BlockingCollection<(int Index, byte[] Bytes)> _frames = new BlockingCollection<(int, byte[])>();
        private readonly FrameFunc _clbk;

        public VideoPlayerTests()
        {
            File.WriteAllBytes(Path.Combine(_dir, "a.vid"), new byte[] { 9 });
            File.SetLastWriteTimeUtc(Path.Combine(_dir, "a.vid"), Created);
            File.WriteAllBytes(Path.Combine(_dir, "b.vid"), Enumerable.Range(0, 70).Select(i => (byte)i).ToArray());
            _clbk = (status, frameIdx, frame, width, height) =>
            {
                var bytes = new byte[width * height * 3];
                Marshal.Copy(frame, bytes, 0, bytes.Length);
                _frames.Add((frameIdx, bytes));
            };
            Assert.Equal(ELnRet.LN_OK, EntryPoints.VideoPlayerOpen(_dir, Marshal.GetFunctionPointerForDelegate(_clbk)));
        }

        public void Dispose()
        {
            EntryPoints.VideoPlayerClose();
            Directory.Delete(_dir, true);
        }

        private (int Index, byte[] Bytes)[] Take(int count)
        {
            return Enumerable.Range(0, count).Select(_ => { Assert.True(_frames.TryTake(out var f, 5000)); return f; }).ToArray();
        }

        [Fact]
        public void TheArchivesAreTheFilesOfTheOpenedFolder()
        {
            var archives = VideoPlayerEnumerateArchive();
            Assert.Equal(new[] { (0, "a.vid", 1u), (1, "b.vid", 70u) }, archives.Select(a => (a.index, a.name, a.size)));
            Assert.Equal(new DateTimeOffset(Created).ToUnixTimeSeconds(), archives[0].created_time);
        }

        [Fact]
        public void AnArchiveAndAFileArePlayedPausedResumedSoughtAndStopped()
        {
            int frames = 0;
            Assert.True(VideoPlayerPlay(1, 100, ref frames));
            Assert.Equal(3, frames);
            var played = Take(3);
            Assert.Equal(new[] { 0, 1, 2 }, played.Select(f => f.Index));
            Assert.Equal(Enumerable.Range(48, 22).Select(i => (byte)i).Concat(new byte[2]), played[2].Bytes);

            Assert.True(VideoPlayerPause());
            Assert.True(VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E.LN_VIDEO_SEEK_TYPE_END, 1));
            Thread.Sleep(100);
            Assert.Empty(_frames);
            Assert.True(VideoPlayerSetFps(50));
            Assert.True(VideoPlayerResume());
            Assert.Equal(new[] { 1, 2 }, Take(2).Select(f => f.Index));
            Assert.True(VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E.LN_VIDEO_SEEK_TYPE_OFFSET, -1));
            Assert.Equal(2, Take(1)[0].Index);
            Assert.True(VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E.LN_VIDEO_SEEK_TYPE_BEGIN, 2));
            Assert.Equal(2, Take(1)[0].Index);

            Assert.True(VideoPlayerStop());
            Assert.False(VideoPlayerPause());
            Assert.True(VideoPlayerPlay("a.vid", 100, ref frames));
            Assert.Equal(1, frames);
            Assert.Equal(new byte[24].Prepend((byte)9).Take(24), Take(1)[0].Bytes);
        }

        [Fact]
        public void AnUnknownArchiveFailsToPlay()
        {
            int frames = 0;
            Assert.False(VideoPlayerPlay(2, 100, ref frames));
        }
    }
}
