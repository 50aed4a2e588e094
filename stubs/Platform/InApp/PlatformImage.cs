// Stand-in for Microsoft.Maui.Graphics' PlatformImage: on net10.0 it has no image library behind it and
// throws PlatformNotSupportedException, so this file is compiled into the app's own assembly
// (Cyrodor.Client.csproj), where it wins over the imported type, and hands the work to SkiaSharp.
#pragma warning disable CS0436 // this file stands in for the imported type of the same name
using SkiaSharp;

namespace Microsoft.Maui.Graphics.Platform
{
    public class PlatformImage : IDisposable
    {
        private readonly SKImage _image;

        private PlatformImage(SKImage image)
        {
            _image = image;
        }

        public static PlatformImage FromStream(Stream stream) => new(SKImage.FromEncodedData(stream));

        /// <summary>
        /// A width x height image with this one scaled to fit inside it, aspect kept and centred (ResizeMode.Fit).
        /// </summary>
        public PlatformImage Resize(float width, float height)
        {
            var scale = Math.Min(width / _image.Width, height / _image.Height);
            var (w, h) = (_image.Width * scale, _image.Height * scale);
            using var surface = SKSurface.Create(new SKImageInfo((int)width, (int)height));
            surface.Canvas.Clear(SKColors.White);
            surface.Canvas.DrawImage(_image, SKRect.Create((width - w) / 2, (height - h) / 2, w, h), new SKSamplingOptions(SKFilterMode.Linear));
            return new PlatformImage(surface.Snapshot());
        }

        public async Task SaveAsync(Stream stream, ImageFormat format, float quality)
        {
            using var data = _image.Encode(format == ImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, (int)(quality * 100));
            await stream.WriteAsync(data.ToArray());
        }

        public void Dispose() => _image.Dispose();
    }
}
