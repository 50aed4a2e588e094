/*
 * Creates a new VersionMismatchPage on each call. It has only a parameterless form, so PageFactory
 * falls back here when options are passed.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class VersionMismatchPageFactory : IPageFactory<VersionMismatchPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public VersionMismatchPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public VersionMismatchPage GetPage()
        {
            return new VersionMismatchPage(_viewModelFactory);
        }
    }
}
