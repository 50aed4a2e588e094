namespace Cyrodor.Domain.Enums;

public enum JobTypeOld
{
    None,
    PlowAndSalt,
    PlowOnly,
    Handwork,
    Maintenance,
    ShopSaltLoader
}
