/*
 * Init-only record of three integer settings for location submit and request intervals and
 * distance.
 */
namespace Cyrodor.Domain.Dtos
{
    public record LocationTrackingDto
    {
        public int LocationSubmitInterval { get; init; }
        public int LocationRequestInterval { get; init; }
        public int LocationRequestDistance { get; init; }
    }
}
