/*
 * Bundles start and stop data with a question type; both data members start null until assigned.
 */
using Cyrodor.Client.Data.Enums;

namespace Cyrodor.Client.Data.Dtos;

public record JobQuestionModalData
{

    public JobStartData JobStartData { get; set; } = null!;
    public JobStopData JobStopData { get; set; } = null!;
    public QuestionType QuestionType { get; set; }


}
