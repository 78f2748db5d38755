// Stand-in for Unity's local notifications (UnityEngine.iOS.NotificationServices), the device's
// notification service: it keeps the scheduled notifications, which the host can read; none is
// ever delivered.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
    public class LocalNotification
    {
        public DateTime fireDate;
        public string alertBody;
    }

    public static class NotificationServices
    {
        private static readonly List<LocalNotification> _scheduled = new List<LocalNotification>();

        public static LocalNotification[] scheduledLocalNotifications
        {
            get { return _scheduled.ToArray(); }
        }

        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            _scheduled.Add(notification);
        }

        public static void CancelAllLocalNotifications()
        {
            _scheduled.Clear();
        }
    }
}
