/*
 * Groups temperature, feels-like, minimum and maximum readings as doubles, and pressure, humidity,
 * sea and ground levels as integers.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class Main
{


    public double temp { get; set; }
    public double feels_like { get; set; }
    public double temp_min { get; set; }
    public double temp_max { get; set; }
    public int pressure { get; set; }
    public int humidity { get; set; }
    public int sea_level { get; set; }
    public int grnd_level { get; set; }
}
