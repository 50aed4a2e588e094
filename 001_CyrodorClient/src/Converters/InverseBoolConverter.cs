using System.Globalization;

namespace Cyrodor.Client.Converters;

/// <summary>
/// Shows what a flag hides: true gives false and false gives true.
/// </summary>
public class InverseBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }
}
