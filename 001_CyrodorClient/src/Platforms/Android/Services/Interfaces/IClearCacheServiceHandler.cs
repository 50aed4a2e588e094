/*
 * Declares one parameterless cache-clearing operation for Android service code.
 */
namespace Cyrodor.Client.Platforms.Android.Services.Interfaces
{
    public interface IClearCacheServiceHandler
    {
        void ClearCache();
    }
}
