/*
 * Wraps a native video player library for a dispatcher-based UI. The static methods forward to
 * P/Invoke entry points and turn each ELnRet result into a bool that is true only for LN_OK.
 * VideoPlayerOpen must come first: it stores the dispatcher and the user callback in static fields
 * and gives the native side a pointer to clbk. Each decoded frame then reaches clbk, is copied
 * into a managed array, converted to a 24-bit Bitmap by GetBitmap and posted to the stored
 * callback through the dispatcher. Archive listing walks a first/next cursor through one reused
 * unmanaged buffer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using ELnRet = pclibCS.External.ELnRet;
using System.IO;

namespace L8VideoPlayer
{
    public static class External
    {
        /// <summary>
        /// Passed to the native seek call as its underlying int: BEGIN is 0, END is 1 and OFFSET is
        /// 2, so the member order must not change.
        /// </summary>
        public enum LN_VIDEO_SEEK_TYPE_E
        {
            LN_VIDEO_SEEK_TYPE_BEGIN = 0,
            LN_VIDEO_SEEK_TYPE_END,
            LN_VIDEO_SEEK_TYPE_OFFSET,
        };

        /// <summary>
        /// Declared as a class with sequential layout so Marshal.PtrToStructure can fill an
        /// existing instance; the field order and types fix the unmanaged size that
        /// VideoPlayerEnumerateArchive allocates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class LN_VIDEO_ARCHIVE_S
        {
            public Int32 index;
            /// <summary>
            /// Marshalled as an inline fixed buffer of 32 characters rather than a pointer, so the
            /// record carries the name text directly.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string name;
            public Int64 created_time;
            public UInt32 size; 
        };

        public static class EntryPoints
        {
            public const string _dllName = "l8_video_player.dll";

            /// <summary>
            /// Takes the frame callback as a raw function pointer, and the delegate behind it must
            /// stay reachable for as long as the native side may call it.
            /// </summary>
            [DllImport(_dllName, EntryPoint = "l8_video_player_open", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerOpen([MarshalAs(UnmanagedType.LPStr)] string dirpath, IntPtr frame_clbk);

            [DllImport(_dllName, EntryPoint = "l8_video_player_close", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerClose();

            [DllImport(_dllName, EntryPoint = "l8_video_player_get_archive_first", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerGetArchiveFirst(IntPtr arch);

            [DllImport(_dllName, EntryPoint = "l8_video_player_get_archive_next", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerGetArchiveNext(IntPtr arch);

            /// <summary>
            /// frames is passed by reference, so whatever the native call writes into it is visible
            /// to the caller afterwards.
            /// </summary>
            [DllImport(_dllName, EntryPoint = "l8_video_player_play", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerPlay(int arch_index, int fps, ref int frames);

            [DllImport(_dllName, EntryPoint = "l8_video_player_stop", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerStop();

            [DllImport(_dllName, EntryPoint = "l8_video_player_pause", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerPause();

            [DllImport(_dllName, EntryPoint = "l8_video_player_resume", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerResume();

            [DllImport(_dllName, EntryPoint = "l8_video_player_seek", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E type, int offset);

            [DllImport(_dllName, EntryPoint = "l8_trace_init", CallingConvention = CallingConvention.Cdecl)]
            public static extern void TraceInit();

            [DllImport(_dllName, EntryPoint = "l8_video_player_set_fps", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerSetFps(int fps);

            [DllImport(_dllName, EntryPoint = "l8_video_player_play_file_name", CallingConvention = CallingConvention.Cdecl)]
            public static extern ELnRet VideoPlayerPlayFileName([MarshalAs(UnmanagedType.LPStr)] string file_name, int fps, ref int frames);
        }

        /// <summary>
        /// Cdecl signature the native side calls for each frame; clbk reads width*height*3 bytes of
        /// packed pixel data from frame.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void VideoPlayerCallbackFunc(ELnRet status, int frameIdx, IntPtr frame, int width, int height);
        public delegate void VideoPlayerCallback(bool result, Bitmap bitmap, int frame);

        /// <summary>
        /// Kept in a static field so the delegate whose function pointer is handed to the native
        /// side is never collected while the process runs.
        /// </summary>
        private static VideoPlayerCallbackFunc _clbk = clbk;
        private static VideoPlayerCallback _callback;
        private static Dispatcher _dispatcher;

        /// <summary>
        /// Swaps the first and third byte of every 3-byte pixel in place, which changes the
        /// caller's array, then copies the result into a new 24-bit Bitmap. Format24bppRgb stores
        /// pixels in memory as B,G,R, which is why the swap comes first.
        /// </summary>
        static Bitmap GetBitmap(byte[] frame, int height, int width)
        {
            for (int i = 0; i <= frame.Length - 3; i += 3)
            {
                byte c = frame[i];
                frame[i] = frame[i + 2];
                frame[i + 2] = c;
            }

            Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            Rectangle bRect = new Rectangle(0, 0, image.Width, image.Height);
            BitmapData bData = image.LockBits(bRect, ImageLockMode.ReadWrite, image.PixelFormat);

            var scan0 = bData.Scan0;

            // Without row padding the whole buffer is copied at once. Otherwise each row of
            // width*3 bytes goes to its own stride offset: for example, width 5 gives 15 bytes per
            // row but a stride of 16.
            if (bData.Stride == width * 3)
            {
                Marshal.Copy(frame, 0, scan0, frame.Length);
            }
            else
            {
                for (int row = 0; row < height; row++)
                    Marshal.Copy(frame, row * width * 3, scan0 + row * bData.Stride, width * 3);
            }
            // The bits must be unlocked before the Bitmap is returned and drawn.
            image.UnlockBits(bData);

            return image;
        }


        /// <summary>
        /// On LN_OK it copies width*height*3 bytes (921600 for 640x480) out of the native buffer,
        /// builds the Bitmap on the calling thread and queues the user callback on the dispatcher's
        /// thread without waiting. On any other status the callback gets false, a null bitmap and
        /// the frame index.
        /// </summary>
        private static void clbk(ELnRet status, int frameIdx, IntPtr frame, int width, int height)
        {
            if (status == ELnRet.LN_OK)
            {
                byte[] b = new byte[width * height * 3];
                Marshal.Copy(frame, b, 0, b.Length);

                _dispatcher.BeginInvoke(_callback, new object[] { true, GetBitmap(b, height, width), frameIdx });
            }
            else
            {
                _dispatcher.BeginInvoke(_callback, new object[] { false, null, frameIdx });
            }

        }

        /// <summary>
        /// A missing directory returns false before the null checks run, so null arguments throw
        /// only when the directory exists. The callback and dispatcher are stored before the native
        /// open, so frames delivered after it find them; a second call replaces both.
        /// </summary>
        public static bool VideoPlayerOpen(Dispatcher dispatcher, string directory, VideoPlayerCallback callback)
        {
            if (!Directory.Exists(directory))
                return false;

            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));

            _callback = callback;
            _dispatcher = dispatcher;
            return EntryPoints.VideoPlayerOpen(directory, Marshal.GetFunctionPointerForDelegate(_clbk)) == ELnRet.LN_OK;
        }

        public static bool VideoPlayerPlay(int archIndex, int fps, ref int frames)
        {
            return EntryPoints.VideoPlayerPlay(archIndex, fps, ref frames) == ELnRet.LN_OK;
        }

        public static bool VideoPlayerPlay(string fileName, int fps, ref int frames)
        {
            return EntryPoints.VideoPlayerPlayFileName(fileName, fps, ref frames) == ELnRet.LN_OK;
        }

        public static bool VideoPlayerPause()
        {
            return EntryPoints.VideoPlayerPause() == ELnRet.LN_OK;
        }


        public static bool VideoPlayerStop()
        {
            return EntryPoints.VideoPlayerStop() == ELnRet.LN_OK;
        }

        public static bool VideoPlayerSeek(LN_VIDEO_SEEK_TYPE_E seekType, int offset)
        {
            return EntryPoints.VideoPlayerSeek(seekType, offset) == ELnRet.LN_OK;
        }

        public static bool VideoPlayerResume()
        {
            return EntryPoints.VideoPlayerResume() == ELnRet.LN_OK;
        }

        public static bool VideoPlayerSetFps(int fps)
        {
            return EntryPoints.VideoPlayerSetFps(fps) == ELnRet.LN_OK;
        }

        public static List<LN_VIDEO_ARCHIVE_S> VideoPlayerEnumerateArchive()
        {
            List<LN_VIDEO_ARCHIVE_S> ret = new List<LN_VIDEO_ARCHIVE_S>();
            // One unmanaged buffer of the record's marshalled size is reused for every record.
            // Each record is copied into a new managed object before the next call overwrites the
            // buffer.
            IntPtr psrArch = Marshal.AllocHGlobal(Marshal.SizeOf(new LN_VIDEO_ARCHIVE_S()));

            try
            {
                // Returns null rather than an empty list when the first record fails. Otherwise
                // the list holds the first record and every following one until the next call
                // stops returning LN_OK.
                if (EntryPoints.VideoPlayerGetArchiveFirst(psrArch) == ELnRet.LN_OK)
                {
                    LN_VIDEO_ARCHIVE_S first = new LN_VIDEO_ARCHIVE_S();

                    Marshal.PtrToStructure(psrArch, first);

                    ret.Add(first);

                    while (EntryPoints.VideoPlayerGetArchiveNext(psrArch) == ELnRet.LN_OK && 
                           psrArch != IntPtr.Zero)
                    {
                        LN_VIDEO_ARCHIVE_S next = new LN_VIDEO_ARCHIVE_S();

                        Marshal.PtrToStructure(psrArch, next);

                        ret.Add(next);
                    }

                    return ret;
                }

                return null;
            }
            finally
            {
                // Frees the buffer on every path, including when a marshal call throws.
                Marshal.FreeHGlobal(psrArch);
            }
        }


    }
}
