/*
 * Creates a RemoveCrewModal on each call. The caller either passes RemoveCrewModalOptions or gets
 * a default set, so the modal never receives null options.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class RemoveCrewModalFactory : IPageFactory<RemoveCrewModal, RemoveCrewModalOptions>, IPageFactory<RemoveCrewModal>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public RemoveCrewModalFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public RemoveCrewModal GetPage(RemoveCrewModalOptions options)
        {
            return new RemoveCrewModal(_viewModelFactory, options);
        }

        public RemoveCrewModal GetPage()
        {
            // Reached directly or through PageFactory's fallback; the options are constructed from
            // 0.
            return new RemoveCrewModal(_viewModelFactory, new RemoveCrewModalOptions(0));
        }
    }
}
