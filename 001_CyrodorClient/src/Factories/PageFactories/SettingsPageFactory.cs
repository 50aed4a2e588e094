/*
 * Creates a new SettingsPage on each call. The page gets PageFactory, so it can open other pages,
 * and ViewModelFactory. With no options overload, option requests fall back here.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class SettingsPageFactory : IPageFactory<SettingsPage>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public SettingsPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public SettingsPage GetPage()
        {
            return new SettingsPage(_pageFactory, _viewModelFactory);
        }
    }
}
