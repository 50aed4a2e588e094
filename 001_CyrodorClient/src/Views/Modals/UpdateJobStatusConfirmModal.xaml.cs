/*
 * Asks the user to confirm a status change for one work order, then applies it through the view
 * model. If the update returns employees still owing a heat stress acknowledgement, that modal is
 * pushed and the confirmation reruns from its callback; otherwise this modal closes.
 */
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;

namespace Cyrodor.Client.Views.Modals
{
    public partial class UpdateJobStatusConfirmModal : ContentPage
    {
        private readonly PageFactory _pageFactory;

        /// <summary>
        /// Yields null when BindingContext holds another type, so it works only after the
        /// constructor assigns it.
        /// </summary>
        public UpdateJobStatusConfirmModalViewModel ViewModel => BindingContext as UpdateJobStatusConfirmModalViewModel;

        public UpdateJobStatusConfirmModal(ViewModelFactory viewModelFactory, UpdateJobStatusConfirmModalOptions options, PageFactory pageFactory)
        {
            InitializeComponent();
            _pageFactory = pageFactory;
            this.BindingContext = viewModelFactory.Get<UpdateJobStatusConfirmModalViewModel>();
            // Must follow the BindingContext assignment, since ViewModel reads it.
            ViewModel.WorkOrderId = options.WorkOrderId;
            ViewModel.Action = options.Action;
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void OnYesClicked(object sender, EventArgs e)
        {
            var employeesRequiringAcknowledgement = await ViewModel.UpdateJobState();
            if(employeesRequiringAcknowledgement.Any())
            {
                var modal = _pageFactory.Get<HeatStressAcknowledgement, HeatStressAcknowledgementData>(new HeatStressAcknowledgementData { EmployeesRequiringAcknowledgement = employeesRequiringAcknowledgement });
                // The resume goes on once the acknowledgements are stored: then nobody needs to acknowledge.
                modal.SetOnAcknowledgementCompleted(() => OnYesClicked(sender, e));
                await Navigation.PushModalAsync(modal);
                // Returning leaves this confirmation open under the acknowledgement modal until
                // the callback reruns the update.
                return;
            }

            // Reached only when no acknowledgement is outstanding.
            await Navigation.PopModalAsync();
        }

    }
}
