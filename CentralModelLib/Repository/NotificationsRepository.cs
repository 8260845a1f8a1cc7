using CentralModelLib.Model;
using luaLibCS;
using luaLibCS.Generated.Enums;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CentralModelLib.Repository
{
	public class NotificationsRepository : INotificationsRepository
	{
		public NotificationsSettings NotificationsConfiguration { get; private set; }

		public int NewNotifications()
		{
			// The script version is read twice, once for the build and once for the return value.
			NotificationsConfiguration = newNotificationsCfg(External.GetScriptVersion());
            return External.GetScriptVersion();
		}

		/// <summary>
		/// When serializer is changed, this function has to be adapted
		/// </summary>
		/// <param name="sr"></param>
		/// <param name="scriptVersion"></param>
		public bool DeserializeNotificationsConfig(Stream sr, int scriptVersion)
		{
			try
			{
				var ser = new XmlSerializer(typeof(NotificationsSettings));
				NotificationsConfiguration = (NotificationsSettings)ser.Deserialize(sr);
				// Any exception while reading falls back to a fresh configuration and returns
				// false, the same as an unchanged one.
				if (NotificationsConfiguration == null)
				{
					NotificationsConfiguration = newNotificationsCfg(scriptVersion);
				}

				// Returns whether the upgrade removed anything, so the caller knows the stored
				// file is outdated.
				return ConvertNotifications(scriptVersion);
			}
			catch
			{
				NotificationsConfiguration = newNotificationsCfg(scriptVersion);
			}

			return false;
		}


		/// <summary>
		/// If changed, DeserializeNotificationsConfig has to be adapted
		/// </summary>
		public void Serialize(StreamWriter writer)
		{
			var ser =new XmlSerializer(typeof(NotificationsSettings));
			ser.Serialize(writer, NotificationsConfiguration);
		}


		/// <summary>
		/// Checks if notifications count is sufficient. When more notifications are from lua script,
		/// notifications are added to NotificationsConfiguration. If some notifications were removed from lua script,
		/// notifications are removed also in NotificationsConfiguration.
		/// </summary>
		/// <param name="unitVersion">Version of actual script</param>
		public bool ConvertNotifications(int unitVersion)
		{
			bool changed = false;

			//Count check
			var notifDefs = External.GetNotifications().Where(x => (x.version <= unitVersion) && (x.code != 0));
			// Every missing definition is added, and additions do not set changed; then any entry
			// beyond the definitions' count is one whose code is no longer defined.
			foreach (External.NotifDef notif in notifDefs)
			{
				var actNotif = NotificationsConfiguration.Notifications.FirstOrDefault(x =>
					x.TypeEnumValue == notif.code);

				if (actNotif == null)
				{
					this.NotificationsConfiguration.Notifications.Add(
						new NotificationModel()
						{
							Type = notif.name,
							TypeEnumValue = notif.code
						});
				}
			}
			if (NotificationsConfiguration.Notifications.Count > notifDefs.Count())
			{
				// Iterates backwards so RemoveAt does not shift entries not yet checked.
				for (int i = NotificationsConfiguration.Notifications.Count - 1; i > -1; i--)
				{
					var actNotif = notifDefs.FirstOrDefault(x => x.code == NotificationsConfiguration.Notifications[i].TypeEnumValue);
					if (actNotif == null)
					{
						NotificationsConfiguration.Notifications.RemoveAt(i);
						changed = true;
					}
				}
			}

			//behavior check
			var behaviors = NotificationModel.GetBehaviors(unitVersion);
			// Drops every behaviour whose type is not offered by this script version.
			foreach (NotificationModel action in NotificationsConfiguration.Notifications) // for each notification
			{
				for (int i = action.Behaviours.Count - 1; i >= 0; i--)
				{
					var actBehavior = behaviors.FirstOrDefault(x => x == action.Behaviours[i].Type);
					if (actBehavior == null)
					{
						action.Behaviours.RemoveAt(i);
						changed = true;
					}
				}
			}
			return changed;
		}


		private NotificationsSettings newNotificationsCfg(int scriptVersion)
		{
			NotificationsSettings retVal = new NotificationsSettings();
			retVal.Notifications = new System.Collections.Generic.List<NotificationModel>();
			Array enumVals = Enum.GetValues(typeof(NotificationType));
			External.NotifDef[] notifDefs = External.GetNotifications();
			foreach (object enumNameItem in enumVals)
			{
				if (!enumNameItem.Equals(NotificationType.Invalid))
				{
					// Includes an enum value only when a definition with the same code exists
					// whose version does not exceed the script version; Invalid is always skipped.
					if (notifDefs.FirstOrDefault(x => (x.code == (int)enumNameItem) && !(x.version > scriptVersion)) != null)
					{
						retVal.Notifications.Add(new NotificationModel()
						{
							Type = Enum.GetName(typeof(NotificationType), enumNameItem),
							TypeEnumValue = (int)enumNameItem
						});
					}
				}
			}

			return retVal;
		}


		public bool ContainsNotifs()
		{
			// Throws when no configuration has been created or loaded yet, unlike
			// GetNotificationsCount, which returns 0.
			return NotificationsConfiguration.Notifications.Any(c => c.Behaviours.Count > 0);
		}


		public int GetNotificationsCount()
		{
			if (NotificationsConfiguration != null)
			{
				return NotificationsConfiguration.Notifications.Count;
			}

			return 0;
		}


		public object GetNotification(int idx)
		{
			return NotificationsConfiguration.Notifications[idx];
		}
	}
}
