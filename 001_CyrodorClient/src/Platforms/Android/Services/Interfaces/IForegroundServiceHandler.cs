/*
 * Declares one parameterless operation that starts Android foreground services.
 */
namespace Cyrodor.Client.Platforms.Android.Services.Interfaces
{
    public interface IForegroundServiceHandler
    {
        void StartForegroundServices();
    }
}
