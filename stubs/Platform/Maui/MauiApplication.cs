// Stand-in for MAUI's Android-only host types (Microsoft.Maui, net10.0-android): the application class
// Android creates, which builds the MauiApp and is the running app's IPlatformApplication, and the
// activity whose OnCreate has the App create its window. The device creates both as Android would:
// new MainApplication(handle, ownership) then OnCreate(); new MainActivity() then
// Instrumentation.CallActivityOnCreate.
using Android.OS;
using Android.Runtime;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            IPlatformApplication.Current = this;
        }

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var services = IPlatformApplication.Current!.Services;
            IPlatformApplication.Current.Application.CreateWindow(new ActivationState(new MauiContext(services)));
        }
    }
}
