/*
 * Holds an optional reading and timestamp with a non-null threshold; only Id is init-only.
 */
namespace Cyrodor.Client.Data.Dtos;

public record HeatIndex
{

    public int Id { get; init; }
    public decimal? HeatIndexValue { get; set; }
    public DateTime? CreatedDate { get; set; }
    public decimal Threshold { get; set; }


}
