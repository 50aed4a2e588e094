// Stand-in for CommunityToolkit.Maui.Camera (CameraView, ICameraProvider and their types) and the
// toolkit's XAML namespace: the picture comes from the device's camera (DeviceHost.Camera).
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Primitives;
using Cyrodor.Stubs;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum CameraPosition
    {
        Unknown,
        Rear,
        Front
    }
}

namespace CommunityToolkit.Maui.Core
{
    public class CameraInfo(string name, CameraPosition position)
    {
        public string Name { get; } = name;

        public CameraPosition Position { get; } = position;
    }

    public interface ICameraProvider
    {
        IReadOnlyList<CameraInfo> AvailableCameras { get; }

        ValueTask RefreshAvailableCameras(CancellationToken token);
    }

    /// <summary>
    /// The device has one camera, DeviceHost.Camera, facing the person holding it.
    /// </summary>
    public class CameraProvider : ICameraProvider
    {
        public IReadOnlyList<CameraInfo> AvailableCameras { get; private set; }

        public ValueTask RefreshAvailableCameras(CancellationToken token)
        {
            AvailableCameras = [new CameraInfo("Device camera", CameraPosition.Front)];
            return ValueTask.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class MediaCapturedEventArgs(Stream media) : EventArgs
    {
        public Stream Media { get; } = media;
    }

    public class CameraView : View
    {
        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        public CameraInfo SelectedCamera { get; set; }

        public Task CaptureImage(CancellationToken token)
        {
            MediaCaptured?.Invoke(this, new MediaCapturedEventArgs(new MemoryStream(DeviceHost.Camera())));
            return Task.CompletedTask;
        }
    }
}
