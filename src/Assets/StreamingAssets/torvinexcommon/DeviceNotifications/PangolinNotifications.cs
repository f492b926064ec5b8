/*
 * Rebuilds the device's local notification queue from the game configuration. Callers poll
 * Service, which starts RescheduleAll as a coroutine at most once every 30 seconds. RescheduleAll
 * clears everything already queued. It then works out one delivery time per config entry from the
 * entry's event type and the player profile, and passes each time to ScheduleNotification.
 * ScheduleNotification fills a NotificationParameters from a randomly picked payload and enqueues
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using com.torvinex.logger;
using com.torvinex.pangolin.config;
using UnityEngine;

/// <summary>
/// Simplifies setup of notifications in the Nemisis SDK
/// </summary>
public class PangolinNotifications
{
    private static SARandom random;

    /// <summary>
    /// Check at least once every 30 seconds. Coalesce calls together
    /// </summary>
    private static DateTime nextCheck = DateTime.Now.AddSeconds(30);

    /// <summary>
    /// Trigger a check of the notifications configuration and queue messages accordingly
    /// </summary>
    public static void Service()
    {
        // nextCheck starts 30 seconds after the class is first used, so early calls do nothing,
        // and any call within 30 seconds of the last run is skipped.
        if (DateTime.Now > nextCheck)
        {
            App.Instance.StartProfiledCoroutine("RescheduleNotifications", RescheduleAll());
            nextCheck = DateTime.Now.AddSeconds(30);
        }
        
    }

    /// <summary>
    /// Load the configuration and queue all applicable notifications
    /// </summary>
    /// <returns>Itertor over processing that shard</returns>
    public static IEnumerator RescheduleAll()
    {
        // Everything is cleared before anything is queued, so each run replaces the whole set
        // instead of adding duplicates.
        Notifications.ClearLocalNotifications();

        yield return null;

        foreach (LocalNotificationConfig config in GameConfigHandler.Instance.Data.LocalNotifications)
        {
            DateTime? notificationTime = null;

            switch (config.eventType)
            {
                case LocalNotificationType.Constant:
                    // offset is in seconds from now; for example, an offset of 3600 queues
                    // delivery one hour after this run.
                    notificationTime = DateTime.UtcNow.AddSeconds(config.offset);
                    break;
                case LocalNotificationType.KeyRecharge:
                    // With no profile there is no recharge time, so this entry queues nothing.
                    if (App.HasProfile)
                    {
                        DateTime keyEventTime = App.Instance.Profile.Resources.CalculateTimeKeysRecharged();
                        // Converts the time to the device's UTC clock so it can be compared with
                        // DateTime.UtcNow.
                        keyEventTime = ServerTime.Instance.ServerToLocalTime(keyEventTime);
                        // Only a recharge still ahead is scheduled. The test uses the recharge
                        // time before the offset is added.
                        if (keyEventTime.Ticks > DateTime.UtcNow.Ticks)
                        {
                            notificationTime = keyEventTime.AddSeconds(config.offset);
                        }
                    }
                    break;
                case LocalNotificationType.JobRecharge:
                    if (App.HasProfile)
                    {
                        DateTime jobEventTime = App.Instance.Profile.Missions.CalculateTimeJobsRecharged();
                        jobEventTime = ServerTime.Instance.ServerToLocalTime(jobEventTime);
                        if (jobEventTime.Ticks > DateTime.UtcNow.Ticks)
                        {
                            notificationTime = jobEventTime.AddSeconds(config.offset);
                        }
                    }
                    break;
                case LocalNotificationType.ShopItemExpiry:
                    if (App.HasProfile)
                    {
                        // When this is DateTime.MaxValue the offset is never added, because
                        // AddSeconds past MaxValue throws. The else branch then resets the stored
                        // notification time.
                        DateTime nextOfferTime = App.Instance.Profile.Shop.GetNextExpiryTime();
                        DateTime candidateNotificationTime = nextOfferTime < DateTime.MaxValue ? nextOfferTime.AddSeconds(config.offset) : nextOfferTime;
                        
                        if (candidateNotificationTime > DateTime.UtcNow && nextOfferTime < DateTime.MaxValue)
                        {
                            notificationTime = nextOfferTime.AddSeconds(config.offset);
                            // The chosen time is recorded on the shop as well as queued. Any case
                            // that queues nothing clears it instead.
                            App.Instance.Profile.Shop.SetNextOfferNotificationTime(notificationTime.Value);
                        }
                        else
                        {
                            App.Instance.Profile.Shop.ResetNextOfferNotificationTime();
                        }
                    }
                    break;
            }
            if (notificationTime != null)
            {
                ScheduleNotification(config, (DateTime)notificationTime);
            }
        }
    }

    /// <summary>
    /// Queues a notification for the future
    /// </summary>
    /// <param name="config">overall configuration to take the message from</param>
    /// <param name="notificationTime">time at which to queue the message delivery</param>
    public static void ScheduleNotification(LocalNotificationConfig config, DateTime notificationTime)
    {
        // Seeded once, from the low 32 bits of the current UTC ticks, and reused for every later
        // pick.
        if (random == null)
        {
            var dateSeed = DateTime.UtcNow.Ticks;
            random = new SARandom((int)dateSeed);
        }
        NotificationParameters parameters = new NotificationParameters();

        parameters.notificationTime = notificationTime;
        LocalNotificationPayload payload = random.PickOne(config.payloads);

        if (payload != null)
        {
            // Text fields go through Lang.Tran, and icon and image both take payload.icon.
            parameters.androidBody = Lang.Tran(payload.androidBody);
            parameters.androidTitle = Lang.Tran(payload.androidHeadline);
            parameters.androidTicker = Lang.Tran(payload.androidTicker);

            parameters.iosBody = Lang.Tran(payload.iosBody);
            parameters.icon = payload.icon;
            parameters.image = payload.icon;

            // backgroundColour is parsed from the payload's hex string into a Color32.
            parameters.backgroundColour = UnityStringUtils.GetColor32FromHexString(payload.backgroundColour);
            Notifications.EnqueueNotification(parameters);
        }
        else
        {
            // A null pick queues nothing and logs a warning with the unfilled parameters.
            Logger.WarnCh("DeviceNotifications", "ScheduleNotification", parameters, "no payload");
        }

    }

}
