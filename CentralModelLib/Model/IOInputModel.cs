/*
 * Maps one module input to XML as an Input element. It holds the input's name, activation mode,
 * colors for the active and inactive states, notification, beep and visibility flags, an index,
 * and the actions to run on activation and on deactivation.
 */
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    [XmlType("Input")]
    public class IOInputModel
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

        /// <summary>
        /// Nested IOAction elements; an element that is absent leaves its property null after
        /// reading.
        /// </summary>
        [XmlElement("ActivationAction")]
        public IOActionModel ActivationAction { get; set; }

        [XmlElement("DeactivationAction")]
        public IOActionModel DeactivationAction { get; set; }

        [XmlElement("Idx")]
        public int Idx { get; set; }
    }
}
