/*
 * Builds a new AddCommentPage on every call and hands it the shared ViewModelFactory so the page
 * can get its own view model. PageFactory finds this class through either of its two interfaces.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class AddCommentPageFactory : IPageFactory<AddCommentPage, AddCommentPageOptions>, IPageFactory<AddCommentPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public AddCommentPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public AddCommentPage GetPage(AddCommentPageOptions options)
        {
            return new AddCommentPage(_viewModelFactory, options);
        }

        public AddCommentPage GetPage()
        {
            // Used when no options are given, either directly or through PageFactory's fallback.
            // The options are constructed from 0.
            return new AddCommentPage(_viewModelFactory, new AddCommentPageOptions(0));
        }
    }
}
