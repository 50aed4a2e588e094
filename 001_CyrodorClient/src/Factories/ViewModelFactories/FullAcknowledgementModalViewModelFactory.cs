/*
 * Creates FullAcknowledgementModalViewModel instances, which take no dependencies.
 */
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class FullAcknowledgementModalViewModelFactory : IViewModelFactory<FullAcknowledgementModalViewModel>
    {
        public FullAcknowledgementModalViewModelFactory()
        {
        }

        public FullAcknowledgementModalViewModel GetViewModel()
        {
            // A separate object is returned on every call.
            return new FullAcknowledgementModalViewModel();
        }
    }
}
