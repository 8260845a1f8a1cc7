/*
 * Maps one IO module to XML as an IOModule element with its index and arrays of Input and Output
 * elements.
 */
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    [XmlType("IOModule")]
    public class IOModuleModel
    {
        [XmlElement("Idx")]
        public int Idx { get; set; }

        [XmlArray("Inputs")]
        public IOInputModel[] Inputs { get; set; }

        [XmlArray("Outputs")]
        public IOOutputModel[] Outputs { get; set; }
    }
}
