// Stand-in for Microsoft.Maui.Controls.MessagingCenter, which MAUI 10 keeps internal: a subscriber
// hears each message sent under its name by a sender of the type it subscribed for.
namespace Microsoft.Maui.Controls;

public static class MessagingCenter
{
    private static readonly List<(WeakReference Subscriber, string Message, Type SenderType, Action<object> Callback)> Subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
    {
        lock (Subscriptions)
        {
            Subscriptions.Add((new WeakReference(subscriber), message, typeof(TSender), sender => callback((TSender)sender)));
        }
    }

    public static void Send<TSender>(TSender sender, string message) where TSender : class
    {
        List<Action<object>> callbacks;
        lock (Subscriptions)
        {
            Subscriptions.RemoveAll(i => !i.Subscriber.IsAlive);
            callbacks = Subscriptions.Where(i => i.Message == message && i.SenderType.IsInstanceOfType(sender))
                .Select(i => i.Callback).ToList();
        }

        callbacks.ForEach(callback => callback(sender));
    }

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
    {
        lock (Subscriptions)
        {
            Subscriptions.RemoveAll(i => i.Subscriber.Target == subscriber && i.Message == message && i.SenderType == typeof(TSender));
        }
    }
}
