/*
 * Shows a modal for choosing crew members to remove from a work order. The constructor takes its
 * view model from the factory, gives it the work order id and starts loading the crew. Done
 * rejects a selection that covers the whole list; otherwise it removes the selected members and
 * closes the page. Cancel closes without changes.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Microsoft.Maui.Controls;
using System.Linq;
using System.Threading.Tasks;

namespace Cyrodor.Client.Views.Modals
{
    public partial class RemoveCrewModal : ContentPage
    {
        public RemoveCrewModalViewModel ViewModel => BindingContext as RemoveCrewModalViewModel;

        public RemoveCrewModal(
            ViewModelFactory viewModelFactory, 
            RemoveCrewModalOptions options)
        {
            InitializeComponent();
            
            BindingContext = viewModelFactory.Get<RemoveCrewModalViewModel>();
            // ViewModel reads BindingContext, so this line must follow the assignment above.
            ViewModel.WorkOrderId = options.WorkOrderId;

            // Not awaited, so the constructor returns before the crew list finishes loading.
            GetCrewForJob();
        }

        private async Task GetCrewForJob() => await ViewModel.GetCrewForJob(ViewModel.WorkOrderId);

        private async void OnCancelClicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void OnDoneClicked(object sender, System.EventArgs e)
        {
            // Checking to see if they've selected all crew for removal
            if (ViewModel.CrewMembers.Where(i => i.IsSelected).ToList().Count == ViewModel.CrewMembers.Count)
            {
                // An empty crew list also reaches this alert, because zero selected equals zero
                // members.
                await DisplayAlert(TranslateHelper.Translate("IncorrectActionTitle"), TranslateHelper.Translate("IncorrectActionMessage"), TranslateHelper.Translate("InfoMessageOkay"));
                return;
            }

            ViewModel.IsBusy = true;
            await ViewModel.RemoveCrewMembers();
            ViewModel.IsBusy = false;

            // The page closes only after the removal call has completed.
            await Navigation.PopModalAsync();
        }
    }
}
