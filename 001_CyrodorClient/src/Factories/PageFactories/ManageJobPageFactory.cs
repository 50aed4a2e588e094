/*
 * Creates a new ManageJobPage on each call. The page gets PageFactory, so it can open further
 * pages, and ViewModelFactory. With no options overload, option requests fall back here.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class ManageJobPageFactory : IPageFactory<ManageJobPage>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public ManageJobPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public ManageJobPage GetPage()
        {
            return new ManageJobPage(_pageFactory, _viewModelFactory);
        }
    }
}
