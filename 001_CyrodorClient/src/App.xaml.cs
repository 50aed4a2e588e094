/*
 * Builds the app's window around a navigation stack whose root page comes from a PageFactory found
 * in the activation services. It also wires a ForceLogout message that unwinds that stack and
 * shows a login page.
 */
using Microsoft.Extensions.DependencyInjection;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            var pageFactory = activationState!.Context.Services.GetService<PageFactory>();
            var navPage = new NavigationPage(pageFactory?.Get<MainPage>());

            // The handler acts on the navPage created for this window; a window made earlier gives up its own.
            MessagingCenter.Unsubscribe<object>(this, "ForceLogout");
            MessagingCenter.Subscribe<object>(this, "ForceLogout", async _ =>
            {
                // Popping is skipped when only the root page is on the stack. Either way, the
                // login page ends up pushed directly above the root.
                if (navPage.Navigation.NavigationStack.Count > 1)
                {
                    await navPage.PopToRootAsync();
                }

                await navPage.PushAsync(pageFactory.Get<LoginPage>());
            });

            return new Window(navPage);
        }
    }
}
