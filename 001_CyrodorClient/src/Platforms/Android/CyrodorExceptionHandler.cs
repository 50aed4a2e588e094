namespace Cyrodor.Client.Platforms.Android;

/// <summary>
/// Where the background services report what went wrong, so the next run can try again.
/// </summary>
public static class CyrodorExceptionHandler
{
    public static void Error(Exception exception)
    {
        Console.WriteLine(exception);
    }
}
