using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views.Modals
{
    public partial class RemoveLocalEmployeeModal : ContentPage
    {
        public RemoveLocalEmployeeModalViewModel ViewModel => BindingContext as RemoveLocalEmployeeModalViewModel;

        public RemoveLocalEmployeeModal(ViewModelFactory viewModelFactory, RemoveLocalEmployeeModalOptions options)
        {
            InitializeComponent();
            BindingContext = viewModelFactory.Get<RemoveLocalEmployeeModalViewModel>();
            ViewModel.EmployeeToRemove = options.Employee;
        }

        private async void OnYesClicked(object sender, EventArgs e)
        {
            await ViewModel.RemoveCrewMember();
            await Navigation.PopModalAsync();
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
