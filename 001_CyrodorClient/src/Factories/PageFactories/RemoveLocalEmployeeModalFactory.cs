/*
 * Creates a RemoveLocalEmployeeModal on each call. The caller either supplies the options or gets
 * default ones wrapping a new employee object.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class RemoveLocalEmployeeModalFactory : IPageFactory<RemoveLocalEmployeeModal, RemoveLocalEmployeeModalOptions>, IPageFactory<RemoveLocalEmployeeModal>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public RemoveLocalEmployeeModalFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public RemoveLocalEmployeeModal GetPage(RemoveLocalEmployeeModalOptions options)
        {
            return new RemoveLocalEmployeeModal(_viewModelFactory, options);
        }

        public RemoveLocalEmployeeModal GetPage()
        {
            // The default options wrap a ClientEmployee made with its parameterless constructor,
            // so the modal still gets a non-null employee on this path.
            return new RemoveLocalEmployeeModal(_viewModelFactory, new RemoveLocalEmployeeModalOptions(new Data.Models.ClientEmployee()));
        }
    }
}
