/*
 * Holds the allowed IMSI numbers as a single string.
 */
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    public class License
    {
        public string AllowedImsiNumbers { get; set; }
    }
}
