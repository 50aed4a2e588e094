namespace Cyrodor.Client.Data.Enums;

public enum QuestionType
{
    JobStart,
    JobStop
}
