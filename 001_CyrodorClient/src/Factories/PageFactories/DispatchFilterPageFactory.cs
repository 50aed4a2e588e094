/*
 * Creates a new DispatchFilterPage on each call with the shared ViewModelFactory. It has no
 * options overload, so option requests fall back to this method.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class DispatchFilterPageFactory : IPageFactory<DispatchFilterPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public DispatchFilterPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public DispatchFilterPage GetPage()
        {
            return new DispatchFilterPage(_viewModelFactory);
        }
    }
}
