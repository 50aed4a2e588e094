// Stand-in for the BCL's OperatingSystem.IsAndroidVersionAtLeast: on this machine it always answers
// false, so this file is compiled into the app's own assembly (Cyrodor.Client.csproj), where it wins
// over the imported type, and answers from the device's Android API level (DeviceHost.Facts.SdkInt).
#pragma warning disable CS0436 // this file stands in for the imported type of the same name
namespace System
{
    public static class OperatingSystem
    {
        /// <summary>
        /// As on Android, the version asked about is an API level (26 = Android 8, 30 = Android 11).
        /// </summary>
        public static bool IsAndroidVersionAtLeast(int major, int minor = 0, int build = 0, int revision = 0) =>
            Cyrodor.Stubs.DeviceHost.Facts.SdkInt >= major;
    }
}
