/*
 * Creates a new MainPage on each call. The page gets both the page lookup, to open other pages,
 * and the view model lookup, to get its own view model.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class MainPageFactory : IPageFactory<MainPage>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public MainPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public MainPage GetPage()
        {
            return new MainPage(_pageFactory, _viewModelFactory);
        }
    }
}
