/*
 * Holds one answer record tying a question, employee and job identifier to answer text and its
 * time.
 */
using System;

namespace Cyrodor.Domain.Models
{
    public record CyrodorJobAnswer
    {
        public int Id { get; init; }
        public int QuestionId { get; init; }
        public int EmployeeId { get; init; }
        public string CyrodorJobId { get; init; }
        public string Answer { get; init; }
        public DateTime AnswerDateTime { get; init; }

        public CyrodorJobAnswer()
        {
            CyrodorJobId = string.Empty;
            Answer = string.Empty;
            // Local time at construction unless an initializer sets it.
            AnswerDateTime = DateTime.Now;
        }
    }
}
