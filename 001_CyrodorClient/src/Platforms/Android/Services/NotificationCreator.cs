/*
 * Lazily builds and caches a single Android notification titled for data handling, and exposes the
 * fixed notification id and channel id alongside it. All members are static, so every caller in
 * the process shares the one cached notification and the same constant identifiers.
 */
using Android.App;
using Android.Content;

namespace Cyrodor.Client.Platforms.Android.Services
{
    public class NotificationCreator
    {
        private const int NotificationId = 1994;
        private const string ChannelId = "CYRODOR-Notification-Channel";

        /// <summary>
        /// Holds the notification once it has been built. It stays null until the first
        /// GetNotification call.
        /// </summary>
        private static Notification? _notification;

        /// <summary>
        /// The ??= operator builds the notification only while the cached field is null. The
        /// context passed on the first call is the one used for building, and contexts passed on
        /// later calls are ignored because the cached object is returned as is.
        /// </summary>
        public static Notification GetNotification(Context context)
        {
            _notification ??= new Notification.Builder(context, ChannelId)
                .SetContentTitle("Data Handling")
                .SetContentText("Handling CYRODOR Data...")
                .Build();
            
            return _notification;
        }

        /// <summary>
        /// Exposes the constant id so callers can refer to the notification built here without
        /// repeating the number.
        /// </summary>
        public static int GetNotificationId()
        {
            return NotificationId;
        }

        public static string GetChannelId()
        {
            return ChannelId;
        }
    }
}
