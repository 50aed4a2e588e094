namespace Cyrodor.Client.Platforms.Android;

/// <summary>
/// The running app, whose services the Android components resolve what they need from.
/// </summary>
public static class Current
{
    public static IPlatformApplication Instance => IPlatformApplication.Current;
}
