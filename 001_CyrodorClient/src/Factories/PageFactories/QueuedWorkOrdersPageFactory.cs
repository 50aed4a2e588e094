/*
 * Creates a new QueuedWorkOrdersModal on each call. It has only the parameterless form.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class QueuedWorkOrdersPageFactory : IPageFactory<QueuedWorkOrdersModal>
    {
        /// <summary>
        /// Given to the modal so it can open further pages itself.
        /// </summary>
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public QueuedWorkOrdersPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public QueuedWorkOrdersModal GetPage()
        {
            return new QueuedWorkOrdersModal(_pageFactory, _viewModelFactory);
        }
    }
}
