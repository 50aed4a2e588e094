/*
 * Holds a longitude and latitude pair as doubles, with no logic.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class Coord
{


    public double lon { get; set; }
    public double lat { get; set; }
}
