/*
 * Describes a notification, mapped to XML as a Notification element. It holds its type as both a
 * name and an enum value, plus the list of behaviors to run. BehaviourTypes and GetBehaviors list
 * the behavior names a version offers, as in IOBehaviorModel but with SendSysMsg and StatusCall in
 * place of RescueEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using static luaLibCS.External;
using luaLibCS.Generated.Enums;

namespace CentralModelLib.Model
{
    [XmlType("Notification")]
    public class NotificationModel
    {
        public string Type { get; set; }
        public int TypeEnumValue { get; set; }

        [XmlArray("Behavior")]
        public List<IOBehaviorModel> Behaviours { get; set; }

        /// <summary>
        /// A new instance starts with an empty Behaviours list rather than null.
        /// </summary>
        public NotificationModel()
        {
            Behaviours = new List<IOBehaviorModel>();
        }

        /// <summary>
        /// All five entries require version 1, so GetBehaviors returns none for version 0 and all
        /// five for version 1 or higher.
        /// </summary>
        public static readonly ActionDef[] BehaviourTypes = new ActionDef[]
        {
            new ActionDef() { name = "Activation", version = 1}, 
            new ActionDef() { name = "Deactivation", version = 1},
            new ActionDef() { name = "SendSMS", version = 1},
            new ActionDef() { name = "SendSysMsg", version = 1},
            new ActionDef() { name = "StatusCall", version = 1},            
        };

        /// <summary>
        /// Static tables shared by all instances and keyed by int; they start empty, and nothing
        /// here fills them.
        /// </summary>
        public static Dictionary<int, StatusCallEvent[]> SupportedStatusCalls = new Dictionary<int, StatusCallEvent[]>();
        public static Dictionary<int, SysTextType[]> SupportedSysTexts = new Dictionary<int, SysTextType[]>();

        public static string[] GetBehaviors(int version)
        {
            List<string> behaviors = new List<string>();
            // Build behaviors list depends ont version.
            foreach (ActionDef action in BehaviourTypes)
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
