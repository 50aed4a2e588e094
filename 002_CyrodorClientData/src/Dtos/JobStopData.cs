/*
 * Holds the state for stopping a job: two work order ids, a completion flag, question and answer
 * lists, crew members and a job id string.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Dtos
{
  public class JobStopData
  {
    /// <summary>
    /// Both ids are non-nullable ints, so an id that is never set reads as 0.
    /// </summary>
    public int WorkOrderId { get; set; }
    public int InitialWorkOrderId { get; set; }
    public bool IsComplete { get; set; }
    public List<CyrodorJobQuestion> JobStopQuestions { get; set; } = new List<CyrodorJobQuestion>();
    public List<CyrodorJobAnswer> JobStopAnswers { get; set; } = new List<CyrodorJobAnswer>();
    public List<ClientEmployee> CrewMembers { get; set; } = new List<ClientEmployee>();
    public string CyrodorJobId { get; set; } = string.Empty;
  }
}
