/*
 * One reading: a nullable number plus its valid-time text.
 */
namespace Cyrodor.Client.Data.Models.Weather;

public class NoaaHeatIndexValues
{
    public double? Value { get; set; }
    public string ValidTime { get; set; } = string.Empty;
}
