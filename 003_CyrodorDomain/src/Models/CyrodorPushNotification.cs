/*
 * Holds one push notification's title, text, scheduled TimeSpan, repeat frequency and location id
 * as an init-only record.
 */
using Cyrodor.Domain.Enums;
using System;

namespace Cyrodor.Domain.Models
{
    public record CyrodorPushNotification
    {
        public int NotificationId { get; init; }
        public string NotificationTitle { get; init; }
        public string Notification { get; init; }
        public TimeSpan NotificationTime { get; init; }
        public RepeatFrequency RepeatFrequency { get; init; }
        public int LocationId { get; init; }

        /// <summary>
        /// Title and text default to empty; the time and frequency keep their type defaults.
        /// </summary>
        public CyrodorPushNotification()
        {
            NotificationTitle = string.Empty;
            Notification = string.Empty;
        }
    }
}
