/*
 * Declares how notification settings are read from a stream, written, converted for a unit version
 * and counted. GetNotification returns object, so callers must cast each item.
 */
using System.IO;
using System.Xml.Schema;

using AppLib;

namespace CentralModelLib.Repository
{
    public interface INotificationsRepository
    {
        bool DeserializeNotificationsConfig(Stream sr, int scriptVersion);
        void Serialize(StreamWriter writer);
        bool ConvertNotifications(int unitVersion);
        bool ContainsNotifs();
        int NewNotifications();
        int GetNotificationsCount();
        object GetNotification(int index);
    }
}
