using System.Globalization;
using System.Net.Http.Json;
using Cyrodor.Client.Data.Models.Weather;

namespace Cyrodor.Client.Data.ApiServices;

/// <summary>
/// The NOAA-style weather service: a coordinate gives a forecast grid, a grid gives its hourly
/// heat index.
/// </summary>
public class ApiWeatherService : ApiService
{
    public Task<NoaaWeatherData> GetNoaaWeatherProperties(double latitude, double longitude) =>
        GetWeatherAsync($"points/{latitude.ToString("0.####", CultureInfo.InvariantCulture)},{longitude.ToString("0.####", CultureInfo.InvariantCulture)}");

    public Task<NoaaWeatherData> GetNoaaWeatherData(string gridId, int gridX, int gridY) =>
        GetWeatherAsync($"gridpoints/{gridId}/{gridX},{gridY}");

    static async Task<NoaaWeatherData> GetWeatherAsync(string path)
    {
        using var response = await SendAsync(HttpMethod.Get, new Uri(new Uri(ApiSettings.WeatherAddress), path), null);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<NoaaWeatherData>(JsonOptions);
    }
}
