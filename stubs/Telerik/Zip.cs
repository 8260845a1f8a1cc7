// Stand-in for Telerik UI for WPF: Telerik.Windows.Zip, handed on to System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Zip
{
    /// <summary>Same values as System.IO.Compression.ZipArchiveMode.</summary>
    public enum ZipArchiveMode
    {
        Read,
        Create,
        Update
    }

    public class ZipArchive : IDisposable
    {
        private readonly System.IO.Compression.ZipArchive _archive;

        public ZipArchive(Stream stream, ZipArchiveMode mode, bool leaveOpen, Encoding entryNameEncoding)
        {
            _archive = new System.IO.Compression.ZipArchive(stream, (System.IO.Compression.ZipArchiveMode)mode, leaveOpen, entryNameEncoding);
        }

        public IEnumerable<ZipArchiveEntry> Entries
        {
            get { return _archive.Entries.Select(entry => new ZipArchiveEntry(entry)); }
        }

        public ZipArchiveEntry CreateEntry(string entryName)
        {
            return new ZipArchiveEntry(_archive.CreateEntry(entryName));
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }

    /// <summary>An entry whose Dispose closes the stream Open handed out.</summary>
    public class ZipArchiveEntry : IDisposable
    {
        private readonly System.IO.Compression.ZipArchiveEntry _entry;
        private Stream _stream;

        internal ZipArchiveEntry(System.IO.Compression.ZipArchiveEntry entry)
        {
            _entry = entry;
        }

        public string FullName
        {
            get { return _entry.FullName; }
        }

        public Stream Open()
        {
            return _stream = _entry.Open();
        }

        public void Dispose()
        {
            _stream?.Dispose();
        }
    }
}
