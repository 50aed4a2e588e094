namespace Cyrodor.Client.Views
{
    using Microsoft.Maui.Controls;
    using Cyrodor.Client.ViewModels;

    /// <summary>
    /// Represents the dispatch filter page.
    /// </summary>
    public partial class DispatchFilterPage : ContentPage
    {
        /// <summary>
        /// Binds all controls to the view model and wires up events.
        /// </summary>
        /// <param name="viewModel">The view model to bind to.</param>
        protected void InitializeBindings(DispatchFilterViewModel viewModel)
        {
            // IsVisible bindings for filter section visibility
            CustomerFilterSection.SetBinding(Border.IsVisibleProperty, nameof(viewModel.ShowCustomerField));
            CustomerFilterLabel.SetBinding(Label.IsVisibleProperty, nameof(viewModel.ShowCustomerField));
            CustomerFilterEntry.SetBinding(Entry.TextProperty, nameof(viewModel.CustomerFilter));
            CustomerFilterEntry.SetBinding(Entry.IsVisibleProperty, nameof(viewModel.ShowCustomerField));

            ServiceFilterSection.SetBinding(Border.IsVisibleProperty, nameof(viewModel.ShowServiceField));
            ServiceFilterLabel.SetBinding(Label.IsVisibleProperty, nameof(viewModel.ShowServiceField));
            ServiceFilterEntry.SetBinding(Entry.TextProperty, nameof(viewModel.ServiceFilter));
            ServiceFilterEntry.SetBinding(Entry.IsVisibleProperty, nameof(viewModel.ShowServiceField));

            CrewForemanFilterSection.SetBinding(Border.IsVisibleProperty, nameof(viewModel.ShowCrewForemanField));
            CrewForemanFilterLabel.SetBinding(Label.IsVisibleProperty, nameof(viewModel.ShowCrewForemanField));
            CrewForemanFilterEntry.SetBinding(Entry.TextProperty, nameof(viewModel.CrewForemanFilter));
            CrewForemanFilterEntry.SetBinding(Entry.IsVisibleProperty, nameof(viewModel.ShowCrewForemanField));

            SecurityLocationFilterSection.SetBinding(Border.IsVisibleProperty, nameof(viewModel.ShowLocations));
            SecurityLocationFilterLabel.SetBinding(Label.IsVisibleProperty, nameof(viewModel.ShowLocations));
            SecurityLocationFilterPicker.SetBinding(Picker.IsVisibleProperty, nameof(viewModel.ShowLocations));

            // ItemsSource binding for security locations
            SecurityLocationFilterPicker.SetBinding(Picker.ItemsSourceProperty, nameof(viewModel.SecurityLocations));
        }
    }
}
