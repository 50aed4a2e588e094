/*
 * Creates an UpdateJobStatusConfirmModal on each call, with caller options or defaults. The modal
 * also gets PageFactory, so it can open further pages.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class UpdateJobStatusConfirmModalFactory : IPageFactory<UpdateJobStatusConfirmModal, UpdateJobStatusConfirmModalOptions>, IPageFactory<UpdateJobStatusConfirmModal>
    {
        private readonly ViewModelFactory _viewModelFactory;
        /// <summary>
        /// This is passed as the last constructor argument, unlike sibling factories, which pass it
        /// first.
        /// </summary>
        private readonly PageFactory _pageFactory;

        public UpdateJobStatusConfirmModalFactory(ViewModelFactory viewModelFactory, PageFactory pageFactory)
        {
            _viewModelFactory = viewModelFactory;
            _pageFactory = pageFactory;
        }

        public UpdateJobStatusConfirmModal GetPage(UpdateJobStatusConfirmModalOptions options)
        {
            return new UpdateJobStatusConfirmModal(_viewModelFactory, options, _pageFactory);
        }

        public UpdateJobStatusConfirmModal GetPage()
        {
            // Without options, the first argument is 0 and the second is the default value of its
            // parameter type.
            return new UpdateJobStatusConfirmModal(_viewModelFactory, new UpdateJobStatusConfirmModalOptions(0, default), _pageFactory);
        }
    }
}
