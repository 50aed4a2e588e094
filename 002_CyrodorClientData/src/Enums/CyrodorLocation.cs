namespace Cyrodor.Client.Data.Enums;

public enum CyrodorLocation
{
    AntigoWI = 28,
    WausauWI = 31
}
