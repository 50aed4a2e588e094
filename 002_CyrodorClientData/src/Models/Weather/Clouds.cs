/*
 * Holds a single integer value named all, with no logic.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class Clouds
{
  

    public int all { get; set; }
}
