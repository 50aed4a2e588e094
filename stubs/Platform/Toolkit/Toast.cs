// Stand-in for CommunityToolkit.Maui's Toast (CommunityToolkit.Maui.Alerts / .Core): a toast is shown
// on the device (DeviceHost.Show).
using CommunityToolkit.Maui.Core;
using Cyrodor.Stubs;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        public string Text { get; private init; }

        public ToastDuration Duration { get; private init; }

        public double TextSize { get; private init; }

        public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new() { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            DeviceHost.Show("toast", Text);
            return Task.CompletedTask;
        }
    }
}
