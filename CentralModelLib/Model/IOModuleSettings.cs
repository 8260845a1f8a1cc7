/*
 * Root of the IO settings: the list of modules, the list of actions, and the IO script with its
 * activation flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CentralModelLib.Model
{
    [Serializable]
    public class IOModuleSettings
    {
        [XmlArray("IOModules")]
        public List<IOModuleModel> IOModules { get; set; }

        [XmlArray("IOActions")]
        public List<IOActionModel> IOActions { get; set; }

        [XmlElement("IOScript")]
        public IOScriptModel IOScript { get; set; }
    }
}
