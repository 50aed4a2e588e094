/*
 * Builds the template for a list of security locations, where each entry shows the location's name
 * and a checkbox bound to its selection flag, with a thin divider underneath.
 */
using CommunityToolkit.Maui.Alerts;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Views;

public partial class DispatchFilterPage : ContentPage
{
    private static DataTemplate CreateSecurityLocationTemplate()
    {
        // The factory runs once for each displayed item, so every entry gets its own controls, and
        // the bindings resolve against that item as BindingContext.
        return new DataTemplate(() =>
        {
            var container = new VerticalStackLayout
            {
                Padding = new Thickness(0, 0, 0, 10)
            };

            var row = new HorizontalStackLayout();

            var nameLabel = new Label
            {
                TextColor = Colors.Black,
                Padding = new Thickness(0, 5, 10, 0)
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(SecurityLocation.Name));
            row.Children.Add(nameLabel);

            var selectedCheckBox = new CheckBox();
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(SecurityLocation.IsSelected));
            // A dynamic resource keeps the checkbox colour following any runtime replacement of
            // "PrimaryColor", rather than reading it once.
            selectedCheckBox.SetDynamicResource(CheckBox.ColorProperty, "PrimaryColor");
            row.Children.Add(selectedCheckBox);

            container.Children.Add(row);

            // Sits under the row inside the container, whose bottom padding of 10 adds space
            // before the next entry.
            var divider = new BoxView
            {
                Color = Colors.Gray,
                WidthRequest = 1000,
                HeightRequest = 1
            };
            container.Children.Add(divider);

            return container;
        });
    }
}
