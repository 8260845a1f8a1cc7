/*
 * Maps a named action to XML as an IOAction element that holds a Behavior list, a Name and a Guid
 * Idx.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    [XmlType("IOAction")]
    public class IOActionModel
    {
        [XmlArray("Behavior")]
        public List<IOBehaviorModel> Behavior { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }
                
        [XmlElement("Idx")]
        public Guid Idx { get; set; }
    }
}
