/*
 * Holds the list of notifications as one serializable settings object.
 */
using System;
using System.Collections.Generic;

namespace CentralModelLib.Model
{
    [Serializable]
    public class NotificationsSettings
    {
        public List<NotificationModel> Notifications { get; set; }
    }
}
