// Stand-in for Plugin.LocalNotification and Plugin.Firebase.CloudMessaging: a local notification is
// shown on the device (DeviceHost.Show) at its scheduled time and again at each repeat interval. No
// Firebase message reaches this device, so no launch intent comes from a tapped push notification and
// OnNewIntent has none to hand on.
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
        /// Schedules the notification at its time (at once without one), replacing a pending one with the
        /// same id, and shows it when due, again after each NotifyRepeatInterval. A past time is moved on
        /// by whole intervals; without one it is not scheduled. The phone shows what it scheduled.
        /// </summary>
        public Task<bool> Show(NotificationRequest request)
        {
            var time = request.Schedule?.NotifyTime;
            var repeat = request.Schedule?.NotifyRepeatInterval > TimeSpan.Zero ? request.Schedule.NotifyRepeatInterval : null;
            while (time < DateTime.Now && repeat != null)
            {
                time += repeat;
            }

            if (time < DateTime.Now)
            {
                return Task.FromResult(false);
            }

            var cancel = new CancellationTokenSource();
            lock (_pending)
            {
                _pending.GetValueOrDefault(request.NotificationId)?.Cancel();
                _pending[request.NotificationId] = cancel;
            }

            if (time != null)
            {
                DeviceHost.Show("scheduled", $"{request.Title} at {time:yyyy-MM-dd HH:mm}" + (repeat != null ? $", every {repeat.Value.TotalDays:0.##} days" : ""));
            }

            _ = Deliver(request, time ?? DateTime.Now, repeat, cancel.Token);
            return Task.FromResult(true);
        }

        static async Task Deliver(NotificationRequest request, DateTime time, TimeSpan? repeat, CancellationToken cancel)
        {
            do
            {
                var due = time - DateTime.Now;
                await Task.Delay(due > TimeSpan.Zero ? due : TimeSpan.Zero, cancel).ConfigureAwait(false);
                DeviceHost.Show("notification", $"{request.Title}: {request.Description}");
                time += repeat ?? TimeSpan.Zero;
            }
            while (repeat != null);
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
