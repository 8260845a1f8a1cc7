using System.Linq;

namespace pclibCS.External
{
    /// <summary>
    /// A firmware version of five parts, e.g. 4.2.0.1.7.
    /// </summary>
    public class ELnVersion
    {
        private readonly byte[] _parts;

        public ELnVersion() : this(0, 0, 0, 0, 0)
        {
        }

        public ELnVersion(byte major, byte minor, byte patch, byte build, byte revision)
        {
            _parts = new[] { major, minor, patch, build, revision };
        }

        /// <summary>
        /// The first three parts, e.g. "4.2.0": the version of the settings schema of that firmware.
        /// </summary>
        public string ToShortVersionString()
        {
            return string.Join(".", _parts.Take(3));
        }
    }

    /// <summary>
    /// The result of a native call.
    /// </summary>
    public enum ELnRet
    {
        LN_OK
    }
}
