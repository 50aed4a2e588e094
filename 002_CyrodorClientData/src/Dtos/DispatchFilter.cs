/*
 * Init-only record of dispatch filter criteria; the three strings start null unless set, and the
 * memo flag may be absent.
 */
namespace Cyrodor.Client.Data.Dtos;

public record DispatchFilter
{

    public int Id { get; init; }
    public string Service { get; init; } = null!;
    public string Customer { get; init; } = null!;
    public string CrewForeman { get; init; } = null!;
    public bool? ShowMemo { get; init; }


}
