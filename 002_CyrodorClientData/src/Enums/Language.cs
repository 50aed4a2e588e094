namespace Cyrodor.Client.Data.Enums;

public enum Language
{
    English,
    Spanish,
    Creole,
    Filipino,
    Burmese
}
