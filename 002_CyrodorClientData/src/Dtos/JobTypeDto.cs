/*
 * Init-only pair of an Id and a job type name, which starts null.
 */
namespace Cyrodor.Client.Data.Dtos;

public record JobTypeDto
{

    public int Id { get; init; }
    public string JobType { get; init; } = null!;


}
