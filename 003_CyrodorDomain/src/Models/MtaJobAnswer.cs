using System;

namespace Cyrodor.Domain.Models
{
    public record MtaJobAnswer
    {
        public int Id { get; init; }
        public int QuestionId { get; init; }
        public int EmployeeId { get; init; }
        public string MtaJobId { get; init; }
        public string Answer { get; init; }
        public DateTime AnswerDateTime { get; init; }

        public MtaJobAnswer()
        {
            MtaJobId = string.Empty;
            Answer = string.Empty;
            // Set to the local clock when the object is built; an object initializer that sets
            // AnswerDateTime replaces it.
            AnswerDateTime = DateTime.Now;
        }
    }
}
