// Stand-in for the public NOAA-style weather service (api.weather.gov): /points maps a coordinate
// to a forecast grid cell, /gridpoints answers that grid's hourly heat index in degrees C.
using System.Globalization;

namespace Cyrodor.Stubs.Server;

public static class Weather
{
    public static void MapWeather(this WebApplication app)
    {
        var weather = app.MapGroup("/weather");

        weather.MapGet("/points/{latitude},{longitude}", (double latitude, double longitude, ServerState s) =>
            s.Seed.WeatherGrids.FirstOrDefault(i => i.Contains(latitude, longitude)) is { } grid
                ? Results.Ok(new { properties = new { gridId = grid.GridId, gridX = grid.X(longitude), gridY = grid.Y(latitude) } })
                : Results.NotFound());

        // The hours are the local day's, written on the UTC clock ("...+00:00/PT1H") as NOAA writes
        // them; the app keeps the values whose local date is its own today.
        weather.MapGet("/gridpoints/{gridId}/{x},{y}", (string gridId, int x, int y, ServerState s) =>
        {
            var grid = s.Seed.WeatherGrids.FirstOrDefault(i => i.GridId == gridId);
            if (grid is null || x < 0 || y < 0 || x > grid.X(grid.East) || y > grid.Y(grid.North))
                return Results.NotFound();
            var values = grid.HeatIndex.Select((value, hour) => new
            {
                validTime = DateTime.Today.AddHours(hour).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "+00:00/PT1H",
                value
            });
            return Results.Ok(new
            {
                properties = new { gridId, gridX = x.ToString(), gridY = y.ToString(), heatIndex = new { uom = "wmoUnit:degC", values } }
            });
        });
    }
}
