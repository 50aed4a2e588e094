// Stand-in for the phone the app runs on: the facts that the Android OS and MAUI Essentials answer
// from, and what the phone shows or senses (toasts, notifications, opened links, the camera, the
// signature strokes, its position). stubs/Device fills the facts and listens; the tests do the same.
namespace Cyrodor.Stubs;

public class DeviceFacts
{
    public string Idiom { get; set; } = "Phone";
    public string Model { get; set; } = string.Empty;
    public string LineNumber { get; set; } = string.Empty;
    public string AndroidId { get; set; } = string.Empty;
    public string OsVersion { get; set; } = string.Empty;
    public int SdkInt { get; set; }
    public string AppVersion { get; set; } = string.Empty;
    public string AppBuild { get; set; } = string.Empty;
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public bool NetworkOn { get; set; } = true;
    public List<string> GrantedPermissions { get; set; } = new();
    public string DataFolder { get; set; } = string.Empty;
}

public static class DeviceHost
{
    public static DeviceFacts Facts { get; set; } = new();

    /// <summary>
    /// What the phone shows outside the app's pages: a toast, a notification (or one it scheduled), an opened link.
    /// </summary>
    public static event Action<string, string> Shown;

    public static void Show(string kind, string text) => Shown?.Invoke(kind, text);

    /// <summary>
    /// The camera: the bytes of the picture it takes (by default a small grey scene, as a PNG file).
    /// </summary>
    public static Func<byte[]> Camera { get; set; } = () =>
    {
        var scene = new byte[48, 64];
        for (var y = 0; y < 48; y++)
        {
            for (var x = 0; x < 64; x++)
            {
                scene[y, x] = (byte)(x * 3 + y * 2);
            }
        }

        return Png.Encode(scene);
    };

    /// <summary>
    /// Raised when the phone moves (Facts.Latitude/Longitude already hold the new position).
    /// </summary>
    public static event Action LocationChanged;

    public static void MoveTo(double? latitude, double? longitude)
    {
        Facts.Latitude = latitude;
        Facts.Longitude = longitude;
        LocationChanged?.Invoke();
    }
}
