/*
 * Wraps an audio message file on disk and keeps it in 8 kHz, 16-bit mono WAVE format. For a file
 * that exists and is not empty, the constructor rewrites it through NAudio into that format. Path,
 * Name and Duration then read the file's current state, and Delete removes the file.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    public class UserMsg
    {
        /// <summary>
        /// Built from the same values as SamplingFq, SampleSize and SampleChannels; it is the
        /// format that files are checked against and converted to.
        /// </summary>
        public static readonly WaveFormat WAVE_FORMAT = new WaveFormat(8000, 16, 1);

        public const int SamplingFq = 8000;
        public const int SampleSize = 16;
        public const int SampleChannels = 1;
        FileInfo info;

        public string Path
        {
            get { return info.FullName; }
        }

        public string Name
        {
            get
            {
                return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        /// <summary>
        /// Computes seconds from the whole file length as bytes times 8, divided by channels, bits
        /// per sample and sample rate: 16000 bytes give 16000 * 8 / 1 / 16 / 8000 = 1 second. A
        /// missing file gives zero.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                // Refresh rereads the file, so the length reflects changes made after
                // construction.
                info.Refresh();
                if (info.Exists)
                {
                    return TimeSpan.FromSeconds(((double)info.Length) * 8.0 / ((double)SampleChannels) / SampleSize / SamplingFq);
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }
        }

        /// <summary>
        /// A missing or empty file is kept as it is, with no format check.
        /// </summary>
        public UserMsg(string path)
        {
            info = new FileInfo(path);
            if (info.Exists && (info.Length > 0))
            {
                checkAudioFormat();
            }
        }

        /// <summary>
        /// Copies the audio into a temp file, converting it when its format differs from
        /// WAVE_FORMAT, then overwrites the original with the temp file and deletes the temp file.
        /// </summary>
        void checkAudioFormat()
        {
            FileInfo fiTemp = new FileInfo(System.IO.Path.GetTempFileName());
            fiTemp.Attributes = FileAttributes.Temporary;
            using (var wr = new WaveFileReader(info.FullName))
            {
                if (WAVE_FORMAT.Equals(wr.WaveFormat))
                {
                    WaveFileWriter.CreateWaveFile(fiTemp.FullName, wr);
                }
                else
                {
                    using (var stream = new WaveFormatConversionStream(WAVE_FORMAT, wr))
                    {
                        WaveFileWriter.CreateWaveFile(fiTemp.FullName, stream);
                    }
                }
            }
            // The copy happens only after the reader is disposed, because the reader keeps the
            // original file open while it exists.
            fiTemp.CopyTo(info.FullName, true);
            fiTemp.Delete();
            info.Refresh();
        }

        public void Delete()
        {
            info.Delete();
        }
    }
}
