/*
 * Creates a new LoginPage on each call. It has only a parameterless form, so PageFactory falls
 * back here whenever options are passed.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class LoginPageFactory : IPageFactory<LoginPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public LoginPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public LoginPage GetPage()
        {
            return new LoginPage(_viewModelFactory);
        }
    }
}
