/*
 * Pairs a unit string with a list of timed, nullable values.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class NoaaHeatIndex
{
    public string Uom { get; set; } = string.Empty;
    public List<NoaaHeatIndexValues> Values { get; set; } = new();
}
