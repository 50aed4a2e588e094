// Stand-in for the MAUI platform layer (MAUI's Android handlers): the application, its window and the
// window's pages get handlers, so that MAUI treats them as shown; page navigation completes as the
// platform's would; alerts reach the person at the phone through MAUI's own hook for them.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Cyrodor.Stubs;

public static class PlatformLayer
{
    // The keyed service MAUI's alert manager asks the window's services for (Page.DisplayAlert).
    const string DisplayAlert = "Microsoft.Maui.Controls.DisplayAlert";

    static IMauiContext context;

    /// <summary>
    /// Shows the app's window: the window's services are the app's plus the alert hook; the
    /// application can then quit, and the window's page and the pages pushed later get handlers.
    /// </summary>
    public static void Show(Window window, IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert, Action quit)
    {
        context = new MauiContext(new WindowServices(services, alert));
        var application = (Application)window.Parent;
        application.Handler ??= new ShownElement<IApplication>(context, new() { ["Terminate"] = (_, _, _) => quit() });
        window.Handler = new ShownElement<IWindow>(context, new());
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        Attach(window.Page);
    }

    /// <summary>
    /// Gives a page a handler, as the platform does when the page comes on screen (a navigation
    /// page then asks for its stack, which gets handlers too).
    /// </summary>
    public static void Attach(Page page)
    {
        if (page != null && page.Handler == null)
        {
            page.Handler = new ShownPage(context);
        }
    }

    sealed class ShownElement<T> : ElementHandler<T, object> where T : class, IElement
    {
        public ShownElement(IMauiContext context, CommandMapper<T, ShownElement<T>> commands)
            : base(new PropertyMapper<T, ShownElement<T>>(), commands) => SetMauiContext(context);

        protected override object CreatePlatformElement() => new();
    }

    sealed class ShownPage : ViewHandler<IView, object>
    {
        static readonly CommandMapper<IView, ShownPage> Commands = new()
        {
            [nameof(IStackNavigation.RequestNavigation)] = Navigate
        };

        public ShownPage(IMauiContext context) : base(new PropertyMapper<IView, ShownPage>(), Commands) => SetMauiContext(context);

        protected override object CreatePlatformView() => new();

        // A navigation page's stack changed: the new stack is on screen at once (no animation).
        static void Navigate(ShownPage handler, IView view, object request)
        {
            var stack = ((NavigationRequest)request).NavigationStack;
            foreach (var page in stack)
            {
                Attach((Page)page);
            }
            ((IStackNavigation)view).NavigationFinished(stack);
        }
    }

    sealed class WindowServices(IServiceProvider app, Func<Page, AlertArguments, Task<bool>> alert) : IKeyedServiceProvider
    {
        public object GetService(Type serviceType) => app.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) =>
            DisplayAlert.Equals(serviceKey) ? alert : ((IKeyedServiceProvider)app).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} keyed {serviceKey}");
    }
}
