// Stand-in for Telerik's RadSignaturePad (Telerik.Maui.Controls): a real MAUI view that keeps the
// strokes drawn on it (the device draws them with AddStroke), clears them, and saves what was drawn
// as a PNG image (black strokes on white).
using System.Windows.Input;
using Cyrodor.Stubs;

namespace Telerik.Maui.Controls;

public class RadSignaturePad : View
{
    public static readonly BindableProperty BorderThicknessProperty =
        BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadSignaturePad), default(Thickness));

    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadSignaturePad));

    private readonly List<IReadOnlyList<Point>> _strokes = new();

    public RadSignaturePad()
    {
        ClearCommand = new Command(() => _strokes.Clear());
    }

    public event EventHandler StrokeCompleted;

    public Thickness BorderThickness
    {
        get => (Thickness)GetValue(BorderThicknessProperty);
        set => SetValue(BorderThicknessProperty, value);
    }

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }

    public ICommand ClearCommand { get; }

    public IReadOnlyList<IReadOnlyList<Point>> Strokes => _strokes;

    /// <summary>
    /// One stroke drawn on the pad, from touch-down to lift, in the pad's coordinates.
    /// </summary>
    public void AddStroke(IReadOnlyList<Point> points)
    {
        _strokes.Add(points);
        StrokeCompleted?.Invoke(this, EventArgs.Empty);
    }

    public async Task SaveImageAsync(Stream outputStream)
    {
        var points = _strokes.SelectMany(i => i).ToList();
        var width = (int)Math.Ceiling(points.Select(i => i.X).DefaultIfEmpty(0).Max()) + 1;
        var height = (int)Math.Ceiling(points.Select(i => i.Y).DefaultIfEmpty(0).Max()) + 1;
        var pixels = new byte[height, width];
        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                pixels[y, x] = 255;
            }
        }

        foreach (var stroke in _strokes)
        {
            for (var i = 0; i < stroke.Count; i++)
            {
                var from = stroke[Math.Max(0, i - 1)];
                var steps = (int)Math.Max(1, Math.Ceiling(Math.Max(Math.Abs(stroke[i].X - from.X), Math.Abs(stroke[i].Y - from.Y))));
                for (var step = 0; step <= steps; step++)
                {
                    var x = from.X + (stroke[i].X - from.X) * step / steps;
                    var y = from.Y + (stroke[i].Y - from.Y) * step / steps;
                    pixels[Math.Clamp((int)Math.Round(y), 0, height - 1), Math.Clamp((int)Math.Round(x), 0, width - 1)] = 0;
                }
            }
        }

        await outputStream.WriteAsync(Png.Encode(pixels));
    }
}
