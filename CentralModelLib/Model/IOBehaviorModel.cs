/*
 * Describes one behavior of an action, mapped to XML as an IOBehavior element, and lists which
 * behavior types a version offers. Type names the kind of behavior and defaults to Activation. The
 * other properties carry its settings: IO module and output indexes, a duration, a phone number
 * with SMS text, shafts, message text and ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using static luaLibCS.External;
using luaLibCS.Generated.Enums;

namespace CentralModelLib.Model
{
    [XmlType("IOBehavior")]
    public class IOBehaviorModel
    {
        private const string _defaultBehaviour = "Activation";

        public IOBehaviorModel()
        {
            Type = _defaultBehaviour;
        }

        /// <summary>
        /// Each entry pairs a behavior name with the lowest version that offers it; all four
        /// require version 1.
        /// </summary>
        public static readonly ActionDef[] BehaviorTypes = new ActionDef[]
        {
            new ActionDef() { name = "Activation", version = 1}, 
            new ActionDef() { name = "Deactivation", version = 1},
            new ActionDef() { name = "SendSMS", version = 1},
            new ActionDef() { name = "RescueEnd", version = 1},            
        };

        [XmlElement("IdxIOModule")]
        public int SelectedIdxIOModule { get; set; }

        [XmlElement("IdxIOModuleOutput")]
        public int SelectedIdxIOModuleOutput { get; set; }

        [XmlElement("Duration")]
        public int Duration { get; set; }

        [XmlElement("TelNum")]
        public string TelNum { get; set; }

        [XmlElement("SMSText")]
        public string SMSText { get; set; }

        [XmlElement("Type")]
        public string Type { get; set; }

        /// <summary>
        /// The property names here and on StatusCallId and the two index properties differ from
        /// their XML element names, and the element names are what the XML holds.
        /// </summary>
        [XmlElement("Shafts")]
        public string SelectedShafts { get; set; }

        [XmlElement("MsgText")]
        public string MsgText { get; set; }

        [XmlElement("SysTextId")]
        public int SysTextId { get; set; }

        [XmlElement("StatusId")]
        public int StatusCallId { get; set; }

        /// <summary>
        /// Returns, in table order, the names whose version is at most the given one: version 0
        /// gives an empty array, and version 1 or higher gives all four names.
        /// </summary>
        public static string[] GetBehaviors(int version)
        {
            List<string> behaviors = new List<string>();
            // Build behaviors list depends ont version.
            foreach (ActionDef action in BehaviorTypes)
            {
                if (action.version <= version)
                {
                    behaviors.Add(action.name);
                }
            }

            return behaviors.ToArray();
        }        
    }
}
