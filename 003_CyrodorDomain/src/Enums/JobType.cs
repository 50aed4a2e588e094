namespace Cyrodor.Domain.Enums;

public enum JobType
{
    None,
    Plow,
    Salt,
    Handwork,
    Maintenance,
    ShopSaltLoader,
    Traveling,
    Driving,
    Service,
    IsDeliveryPickupJob,
    IsMaterialDeliveryJob,
    Remove,
    Install,
    Hang,
    Transfer,
    Other,
    ReRun,
    CYRODORToHMI,
    Unknown
}
