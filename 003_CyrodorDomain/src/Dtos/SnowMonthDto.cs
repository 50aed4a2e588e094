/*
 * Init-only record holding start and end month values as plain integers.
 */
namespace Cyrodor.Domain.Dtos
{
    public record SnowMonthDto
    {
        public int StartSnowMonth { get; init; }
        public int EndSnowMonth { get; init; }
    }
}
