/*
 * Creates a MaterialPage on each call, either from caller-supplied MaterialPageOptions or from a
 * default instance.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class MaterialPageFactory : IPageFactory<MaterialPage, MaterialPageOptions>, IPageFactory<MaterialPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public MaterialPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public MaterialPage GetPage()
        {
            // Chosen when no options are given, including PageFactory's fallback. The options are
            // constructed from 0.
            return new MaterialPage(_viewModelFactory, new MaterialPageOptions(0));
        }

        public MaterialPage GetPage(MaterialPageOptions options)
        {
            return new MaterialPage(_viewModelFactory, options);
        }
    }
}
