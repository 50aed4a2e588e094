/*
 * Describes a job question that can nest follow-up questions of the same type;
 * DropdownAnswerOptions, ParentQuestionId, QuestionCondition and FollowupQuestions stay settable
 * after creation, while the rest are init-only.
 */
using System.Collections.Generic;

namespace Cyrodor.Domain.Models
{
    public record CyrodorJobQuestion
    {
        public int Id { get; init; }
        public int MmsQuestionId { get; init; }
        public string Question { get; init; }
        public int LocationId { get; init; }
        public bool IsJobStart { get; init; }
        public bool IsJobEnd { get; init; }
        public bool IsRequired { get; init; }
        public bool IsActive { get; init; }
        public string AnswerValueType { get; init; }
        public string? DropdownAnswerOptions { get; set; }
        public int? ParentQuestionId { get; set; }
        public string? QuestionCondition { get; set; }
        public List<CyrodorJobQuestion> FollowupQuestions { get; set; }

        public CyrodorJobQuestion()
        {
            Question = string.Empty;
            AnswerValueType = string.Empty;
            DropdownAnswerOptions = string.Empty;
            QuestionCondition = string.Empty;
            // Starts empty rather than null so code can add follow-ups or iterate without a null
            // check.
            FollowupQuestions = new List<CyrodorJobQuestion>();
        }
    }
}
