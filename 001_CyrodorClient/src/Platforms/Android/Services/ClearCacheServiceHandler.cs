using Android.App;
using Android.Content;
using Android.OS;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;

namespace Cyrodor.Client.Platforms.Android.Services;

[Service]
public class ClearCacheServiceHandler : global::Android.App.Service, IClearCacheServiceHandler
{
    public void ClearCache()
    {
        var path = FileSystem.Current.AppDataDirectory;
        var databaseFilename = "CyrodorLocalDb.db3";
        File.Delete(Path.Combine(path, databaseFilename));
    }

    public override IBinder? OnBind(Intent? intent) => null;
}
