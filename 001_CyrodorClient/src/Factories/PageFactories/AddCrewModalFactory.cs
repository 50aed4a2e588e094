/*
 * Creates an AddCrewModal on each call, with or without AddCrewModalOptions.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class AddCrewModalFactory : IPageFactory<AddCrewModal, AddCrewModalOptions>, IPageFactory<AddCrewModal>
    {
        private readonly ViewModelFactory _viewModelFactory;
        /// <summary>
        /// Handed to the modal so it can open further pages through the same type-based lookup.
        /// </summary>
        private readonly PageFactory _pageFactory;

        public AddCrewModalFactory(ViewModelFactory viewModelFactory, PageFactory pageFactory)
        {
            _viewModelFactory = viewModelFactory;
            _pageFactory = pageFactory;
        }

        public AddCrewModal GetPage(AddCrewModalOptions options)
        {
            return new AddCrewModal(_viewModelFactory, _pageFactory, options);
        }

        public AddCrewModal GetPage()
        {
            // Without options, the modal gets AddCrewModalOptions constructed from 0.
            return new AddCrewModal(_viewModelFactory, _pageFactory, new AddCrewModalOptions(0));
        }
    }
}
