// Stand-in for Android.App (Mono.Android): the application object, started services, activities,
// notifications and the manifest attributes. Where Android itself acts, this does it: starting a
// service creates it and calls OnCreate, then OnStartCommand; a foreground notification is shown on
// the device (DeviceHost.Show).
using Android.Content;
using Android.OS;
using Cyrodor.Stubs;

namespace Android.App;

public class Application : Context
{
    /// <summary>
    /// The running application, as Android hands it to every component.
    /// </summary>
    public static Context Context { get; private set; }

    public Application() => Context = this;

    public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : this()
    {
    }

    public virtual void OnCreate()
    {
    }
}

public class Activity : Context
{
    /// <summary>
    /// The intent that started this activity.
    /// </summary>
    public Intent Intent { get; set; }

    protected virtual void OnCreate(Bundle savedInstanceState)
    {
    }

    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults)
    {
    }

    internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
}

/// <summary>
/// What Android uses to drive an activity through its life: the device calls it as Android would.
/// </summary>
public class Instrumentation
{
    public virtual void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
}

public abstract class Service : Context
{
    public virtual void OnCreate()
    {
    }

    public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

    public abstract IBinder OnBind(Intent intent);

    public virtual void OnDestroy()
    {
    }

    public void StartForeground(int id, Notification notification) => NotificationManager.Default.Notify(id, notification);

    public void StartForeground(int id, Notification notification, Content.PM.ForegroundService foregroundServiceType) => StartForeground(id, notification);
}

public enum StartCommandResult
{
    NotSticky = 2,
    Sticky = 1,
    RedeliverIntent = 3
}

[Flags]
public enum StartCommandFlags
{
    Redelivery = 1,
    Retry = 2
}

public class Notification
{
    public string Title { get; private init; }

    public string Text { get; private init; }

    public override string ToString() => $"{Title}: {Text}";

    public class Builder
    {
        private string _title;
        private string _text;

        public Builder(Context context, string channelId)
        {
        }

        public Builder SetContentTitle(string title)
        {
            _title = title;
            return this;
        }

        public Builder SetContentText(string text)
        {
            _text = text;
            return this;
        }

        public Notification Build() => new() { Title = _title, Text = _text };
    }
}

public enum NotificationImportance
{
    None = 0,
    Min = 1,
    Low = 2,
    Default = 3,
    High = 4
}

public class NotificationChannel(string id, string name, NotificationImportance importance)
{
    public string Id { get; } = id;

    public string Name { get; } = name;

    public NotificationImportance Importance { get; } = importance;
}

public class NotificationManager
{
    internal static readonly NotificationManager Default = new();

    private readonly Dictionary<string, NotificationChannel> _channels = new();
    private readonly Dictionary<int, string> _shown = new();

    public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;

    /// <summary>
    /// Shows the notification on the device; one already shown under the same id with the same
    /// text is not shown again (Android updates it in place).
    /// </summary>
    public void Notify(int id, Notification notification)
    {
        lock (_shown)
        {
            if (_shown.TryGetValue(id, out var text) && text == notification.ToString())
            {
                return;
            }

            _shown[id] = notification.ToString();
        }

        DeviceHost.Show("notification", notification.ToString());
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string Theme { get; set; }

    public bool MainLauncher { get; set; }

    public Content.PM.ConfigChanges ConfigurationChanges { get; set; }

    public Views.SoftInput WindowSoftInputMode { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceAttribute : Attribute
{
    public Content.PM.ForegroundService ForegroundServiceType { get; set; }
}
