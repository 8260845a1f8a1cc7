/*
 * Maps the IO script text, and whether it is activated, to an IOScript XML element.
 */
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    [XmlType("IOScript")]
    public class IOScriptModel
    {
        [XmlElement("Script")]
        public string Script { get; set; }

        [XmlElement("IsActivated")]
        public bool IsActivated { get; set; }
    }
}
