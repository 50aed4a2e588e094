/*
 * Holds grid coordinates, a grid identifier and heat-index data; grid X and Y stay raw JSON
 * elements that may hold a string or a number, and each getter turns either form into an int.
 */
using System.Text.Json;

namespace Cyrodor.Client.Data.Models.Weather;

public class NoaaWeatherProperties
{
    public JsonElement GridX { get; set; }
    public int GetGridXAsInt()
    {
        // A string "42" parses to 42, a null string becomes empty and int.Parse throws; an unset
        // element is Undefined and throws.
        return GridX.ValueKind switch
        {
            JsonValueKind.String => int.Parse(GridX.GetString() ?? string.Empty),
            JsonValueKind.Number => GridX.GetInt32(),
            _ => throw new InvalidOperationException("Unexpected JSON value kind."),
        };
    }

    public JsonElement GridY { get; set; }
    public int GetGridYAsInt()
    {
        return GridY.ValueKind switch
        {
            JsonValueKind.String => int.Parse(GridY.GetString() ?? string.Empty),
            JsonValueKind.Number => GridY.GetInt32(),
            _ => throw new InvalidOperationException("Unexpected JSON value kind."),
        };
    }

    public string GridId { get; set; } = string.Empty;
    public NoaaHeatIndex HeatIndex { get; set; } = new();
}
