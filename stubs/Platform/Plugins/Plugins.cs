// Stand-in for Plugin.LocalNotification and Plugin.Firebase.CloudMessaging: a local notification is
// shown on the device (DeviceHost.Show) at its scheduled time. No Firebase message reaches this
// device, so no launch intent comes from a tapped push notification and OnNewIntent has none to hand on.
using Android.Content;
using Cyrodor.Stubs;

namespace Plugin.LocalNotification
{
    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }

        public TimeSpan? NotifyRepeatInterval { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public NotificationRequestSchedule Schedule { get; set; } = new();
    }

    public class LocalNotificationCenter
    {
        private readonly Dictionary<int, CancellationTokenSource> _pending = new();

        public static LocalNotificationCenter Current { get; } = new();

        /// <summary>
        /// Shows the notification at its time (at once without one), replacing a pending one with the
        /// same id; a time already past is not scheduled.
        /// </summary>
        public Task<bool> Show(NotificationRequest request)
        {
            var due = (request.Schedule?.NotifyTime ?? DateTime.Now) - DateTime.Now;
            if (due < TimeSpan.Zero && request.Schedule?.NotifyTime != null)
            {
                return Task.FromResult(false);
            }

            var cancel = new CancellationTokenSource();
            lock (_pending)
            {
                _pending.GetValueOrDefault(request.NotificationId)?.Cancel();
                _pending[request.NotificationId] = cancel;
            }

            Task.Delay(due > TimeSpan.Zero ? due : TimeSpan.Zero, cancel.Token).ContinueWith(
                _ => DeviceHost.Show("notification", $"{request.Title}: {request.Description}"),
                TaskContinuationOptions.OnlyOnRanToCompletion);
            return Task.FromResult(true);
        }
    }
}

namespace Plugin.Firebase.CloudMessaging
{
    public static class FirebaseCloudMessagingImplementation
    {
        public static string ChannelId { get; set; }

        public static void OnNewIntent(Intent intent)
        {
        }
    }
}
