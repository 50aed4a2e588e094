/*
 * Creates a fresh AddCrewMemberPage on each call. It takes no options, so a PageFactory request
 * that passes options falls back to this parameterless GetPage.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class AddCrewMemberPageFactory : IPageFactory<AddCrewMemberPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public AddCrewMemberPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public AddCrewMemberPage GetPage()
        {
            return new AddCrewMemberPage(_viewModelFactory);
        }
    }
}
