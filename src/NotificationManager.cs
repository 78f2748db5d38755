/*
 * Schedules and cancels the device's local notifications through UnityEngine.iOS, with texts from
 * LanguageManager: a daily reward reminder one day ahead and a weekly one seven days ahead.
 */
using System;
using Assets._Manager;
using UnityEngine.iOS;

/// <summary>The reminders the device shows while the game is closed.</summary>
public class NotificationManager : PersistentSingleton<NotificationManager>
{
    public void CancelLocalNotifications()
    {
        NotificationServices.CancelAllLocalNotifications();
    }

    /// <summary>Tomorrow's reward, announced a day from now.</summary>
    public void ScheduleDailyNotification(string reagents, string gameBonus)
    {
        // The localized text gets reagents as {0} and gameBonus as {1}.
        Schedule(1, string.Format(LanguageManager.GetLocalizedString(LocalizationKey.NOTIFICATION_DAILY), reagents, gameBonus));
    }

    public void ScheduleWeeklyNotification()
    {
        Schedule(7, LanguageManager.GetLocalizedString(LocalizationKey.NOTIFICATION_WEEKLY));
    }

    private static void Schedule(int days, string text)
    {
        // The fire time is local time now plus the days, so 7 gives the same time a week later.
        NotificationServices.ScheduleLocalNotification(new LocalNotification { fireDate = DateTime.Now.AddDays(days), alertBody = text });
    }
}
