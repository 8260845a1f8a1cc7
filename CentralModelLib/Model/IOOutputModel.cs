/*
 * Maps one module output to XML as an Output element. It has the same fields as an input except
 * the actions: name, activation mode, active and inactive colors, notification, beep and
 * visibility flags, and an index.
 */
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    [XmlType("Output")]
    public class IOOutputModel
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("ActivationMode")]
        public int ActivationMode { get; set; }

        [XmlElement("ActivationColor")]
        public System.Windows.Media.Color ActivationColor { get; set; }

        [XmlElement("DeactivationColor")]
        public System.Windows.Media.Color DeactivationColor { get; set; }

        [XmlElement("Notification")]
        public bool Notification { get; set; }

        [XmlElement("Beep")]
        public bool Beep { get; set; }

        [XmlElement("Visibility")]
        public bool Visibility { get; set; }

        [XmlElement("Idx")]
        public int Idx { get; set; }
    }
}
