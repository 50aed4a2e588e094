/*
 * Holds one weather snapshot as nested reading objects and condition entries, and estimates a heat
 * index from passed-in temperature and humidity: a simple average below 80, otherwise a regression
 * with humidity adjustments.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class OpenWeatherData
{
    public Coord Coordinates { get; set; }
    public string Base { get; set; } = string.Empty;

    public Main Main { get; set; }

    public int Visibility { get; set; }

    public Wind Wind { get; set; }

    public Rain Rain { get; set; }

    public Clouds Clouds { get; set; }

    public int Dt { get; set; }

    public Sys Sys { get; set; }

    public int Timezone { get; set; }

    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public int Cod { get; set; }
    public decimal GetHeatIndex(decimal temp, int humidity, decimal windSpeed)
    {
        // Null Main or Wind yields 0, whatever the parameters.
        if (Main is null || Wind is null)
            return 0.0M;
        // Example: temp 70, humidity 50 gives 0.5 × (70 + 61 + 2.4 + 4.7) = 69.05, returned as is.
        var simpleHeatIndex = .5M * (temp + 61.0M + ((temp - 68.0M) * 1.2M) + (humidity * .094M));

        if (simpleHeatIndex < 80.0M)
        {
            return simpleHeatIndex;
        }

        var heatIndex = -42.379M + (2.04901523M * temp) + (10.14333127M * humidity) - (0.22475541M * temp * humidity) -
          (0.00683783M * temp * temp) - (0.05481717M * humidity * humidity) + (0.00122874M * temp * temp * humidity) +
          (0.00085282M * temp * humidity * humidity) - (0.00000199M * temp * temp * humidity * humidity);
        // Dry case lowers the regression, most at 95 degrees where the square-root factor is 1.
        if (humidity < 13 && temp >= 80.0M && temp <= 112)
        {
            var adjustment = ((13.0 - humidity) / 4.0) * Math.Sqrt((double)((17 - Math.Abs(temp - 95)) / 17));
            heatIndex -= (decimal)adjustment;
        }
        else if (humidity > 85 && temp >= 80.0M && temp <= 87)
        {
            // Humid case raises it, e.g. 95% humidity at 82 degrees adds 1 × 1 = 1.
            var adjustment = ((humidity - 85) / 10.0M) * ((87.0M - temp) / 5.0M);
            heatIndex += adjustment;
        }


        return heatIndex;
    }
    public List<Weather> Weather { get; set; } = new();
}
