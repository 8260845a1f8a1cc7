using System.IO;

namespace pclibCS.Protocol
{
    /// <summary>
    /// The standard CRC-32 (polynomial 0xEDB88320 reflected, as zip uses), the one FileCRC reports.
    /// </summary>
    public static class CRC32
    {
        private static readonly uint[] _table = MakeTable();

        /// <summary>
        /// The CRC of the stream from its position to its end.
        /// </summary>
        public static uint Compute(Stream stream)
        {
            var crc = 0xFFFFFFFFu;
            var buffer = new byte[81920];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                for (var i = 0; i < read; i++)
                    crc = _table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        private static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
