/*
 * Holds the state for starting a job: an optional job type and work order id, a start-permission
 * flag, question and answer lists, crew members and two string fields.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Dtos
{
  public class JobStartData
  {
    public JobType? JobType { get; set; }
    public bool CanStartJob { get; set; }
    public int? WorkOrderId { get; set; }
    /// <summary>
    /// Lists start empty and strings start as string.Empty, so a new instance has no null
    /// collections or strings.
    /// </summary>
    public List<CyrodorJobQuestion> JobStartQuestions { get; set; } = new List<CyrodorJobQuestion>();
    public List<CyrodorJobAnswer> JobStartAnswers { get; set; } = new List<CyrodorJobAnswer>();
    public List<ClientEmployee> CrewMembers { get; set; } = new List<ClientEmployee>();
    public string SelectedJobTypeString { get; set; } = string.Empty;
    public string CyrodorJobId { get; set; } = string.Empty;
  }
}
