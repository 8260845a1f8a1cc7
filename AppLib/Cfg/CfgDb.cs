using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;

namespace AppLib.Cfg
{
    /// <summary>
    /// A setting's value that spans from StartValue to EndValue; equal to another with the same
    /// start and end.
    /// </summary>
    public class DateTimeInterval
    {
        public DateTime? StartValue { get; set; }
        public DateTime? EndValue { get; set; }

        public DateTimeInterval Clone()
        {
            return (DateTimeInterval)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return obj is DateTimeInterval other && other.StartValue == StartValue && other.EndValue == EndValue;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(StartValue, EndValue);
        }
    }

    /// <summary>
    /// The settings schemas met so far, each kept by its version (the version attribute of its
    /// xs:schema) and its CRC-32.
    /// </summary>
    public class CfgDb
    {
        private readonly Dictionary<(string, uint), byte[]> _schemas = new Dictionary<(string, uint), byte[]>();

        /// <summary>
        /// Keeps the schema from the stream's position to its end, and leaves the stream there.
        /// </summary>
        public void SetSchema(Stream schema, uint crc)
        {
            var start = schema.Position;
            var bytes = Utils.ReadFully(schema);
            schema.Position = start;
            _schemas[(Compile(bytes).Version, crc)] = bytes;
        }

        public void SetSchema(string filePath, uint crc)
        {
            using (var stream = File.OpenRead(filePath))
                SetSchema(stream, crc);
        }

        /// <summary>
        /// Null when no such schema is kept.
        /// </summary>
        public Stream GetSchemaStream(string version, uint crc)
        {
            return _schemas.TryGetValue((version, crc), out var bytes) ? new MemoryStream(bytes, false) : null;
        }

        /// <summary>
        /// The schema compiled; null when no such schema is kept.
        /// </summary>
        public XmlSchema GetSchema(string version, uint crc)
        {
            return _schemas.TryGetValue((version, crc), out var bytes) ? Compile(bytes) : null;
        }

        /// <summary>
        /// A schema of the version, and its CRC.
        /// </summary>
        public XmlSchema GetSchema(string version, out uint crc)
        {
            crc = _schemas.Keys.FirstOrDefault(k => k.Item1 == version).Item2;
            return GetSchema(version, crc);
        }

        public string GetLatestVersion()
        {
            return _schemas.Keys.Select(k => k.Item1).OrderBy(Version.Parse).LastOrDefault();
        }

        private static XmlSchema Compile(byte[] bytes)
        {
            var set = new XmlSchemaSet();
            set.Add(XmlSchema.Read(new MemoryStream(bytes), null));
            set.Compile();
            return set.Schemas().Cast<XmlSchema>().First();
        }
    }
}
