/*
 * Holds an optional latitude and longitude pair; the redeclared properties make both settable
 * after construction.
 */
namespace Cyrodor.Client.Data.Dtos;

public record LocationData(double? Latitude, double? Longitude)
{
    public double? Latitude { get; set; } = Latitude;
    public double? Longitude { get; set; } = Longitude;
}
