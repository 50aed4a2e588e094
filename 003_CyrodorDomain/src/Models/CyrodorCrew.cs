/*
 * Holds a crew: one leader and its members, each kept both as ids and as Employee objects, plus an
 * IsCreate flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Cyrodor.Domain.Models;

[Serializable]
public record CyrodorCrew(
    [Required] 
    int CrewLeaderId,
    int CrewMemberId,
    Employee CrewLeader, 
    List<int> CrewMemberIds, 
    List<Employee> CrewMembers, 
    bool IsCreate)
{
    /// <summary>
    ///  Create a new instance
    /// </summary>
    /// <returns><see cref="CyrodorCrew"/></returns>
    public static CyrodorCrew New() => new CyrodorCrew(0, 0, new Employee(), new List<int>(), new List<Employee>(), false);

    /// <summary>
    /// Chains New() into the record copy constructor, so the fields start with zero ids, empty
    /// lists and a false flag.
    /// </summary>
    internal CyrodorCrew() : this(New())
    {
    }
}
