/*
 * Creates a new FullAcknowledgementModal on each call. It offers only the parameterless form, so
 * PageFactory falls back here when options are passed.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class FullAcknowledgementModalPageFactory : IPageFactory<FullAcknowledgementModal>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public FullAcknowledgementModalPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public FullAcknowledgementModal GetPage()
        {
            return new FullAcknowledgementModal(_viewModelFactory);
        }
    }
}
