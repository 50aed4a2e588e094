/*
 * Wraps one properties object, created up front so it starts non-null.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class NoaaWeatherData
{
    public NoaaWeatherProperties Properties { get; set; } = new();
}
