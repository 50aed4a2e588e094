/*
 * Creates a new ManageCrewPage on each call. The page gets the page lookup, so it can open further
 * pages, and the view model lookup for its own view model.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class ManageCrewPageFactory : IPageFactory<ManageCrewPage>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public ManageCrewPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public ManageCrewPage GetPage()
        {
            return new ManageCrewPage(_pageFactory, _viewModelFactory);
        }
    }
}
