namespace Cyrodor.Domain.Enums;

public enum UnitOfMeasure
{
    Friction,
    Length,
    FeetOverPole
}
