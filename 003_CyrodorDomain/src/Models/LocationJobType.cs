/*
 * Pairs a location id with a job type id and an IsSnow flag.
 */
namespace Cyrodor.Domain.Models
{

    public record LocationJobType
        {
            public int LocationId { get; init; }

            public int JobTypeId { get; init; }
            
            public bool IsSnow { get; init; }
        }
}
