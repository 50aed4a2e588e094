/*
 * Creates a new ManageHeatStressPage on each call. The page gets both PageFactory, to open other
 * pages, and ViewModelFactory. There is no options overload, so option requests fall back here.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class ManageHeatStressPageFactory : IPageFactory<ManageHeatStressPage>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public ManageHeatStressPageFactory(
            PageFactory pageFactory,
            ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public ManageHeatStressPage GetPage()
        {
            return new ManageHeatStressPage(_pageFactory, _viewModelFactory);
        }
    }
}
