/*
 * Builds the item template for the employee list on the job start tab, with a selection checkbox,
 * a gray checkbox shown instead when the employee can't be toggled, the employee's name and a thin
 * gray divider below.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Services;

namespace Cyrodor.Client.Views;

public partial class JobStartTabPage : ContentPage
{
    DataTemplate CreateEmployeeTemplate()
    {
        // The factory runs for each item the list displays, so every row gets its own controls,
        // bound to that row's ClientEmployee.
        return new DataTemplate(() =>
        {
            var container = new VerticalStackLayout
            {
                Padding = new Thickness(0, 0, 0, 10)
            };

            var row = new HorizontalStackLayout();

            var selectableCheckBox = new CheckBox();
            selectableCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ClientEmployee.IsSelected));
            selectableCheckBox.SetDynamicResource(CheckBox.ColorProperty, "PrimaryColor");
            selectableCheckBox.SetBinding(VisualElement.IsEnabledProperty, nameof(ClientEmployee.ShouldBeEnabled));
            selectableCheckBox.SetBinding(VisualElement.IsVisibleProperty, nameof(ClientEmployee.ShouldBeEnabled));
            row.Children.Add(selectableCheckBox);

            // Page resources are searched first, then the application's; if neither has the
            // converter, the cast yields null and the binding passes the value unconverted.
            if (!Resources.TryGetValue("InverseBoolConverter", out var inverseBoolConverter))
                Application.Current?.Resources.TryGetValue("InverseBoolConverter", out inverseBoolConverter);

            var lockedCheckBox = new CheckBox
            {
                Color = Colors.Gray
            };
            lockedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ClientEmployee.IsSelected));
            lockedCheckBox.SetBinding(VisualElement.IsEnabledProperty, nameof(ClientEmployee.ShouldBeEnabled));
            // Inverting ShouldBeEnabled makes this box appear only when the selectable one is
            // hidden, and since IsEnabled then reads false, it shows the selection without
            // accepting taps.
            lockedCheckBox.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(ClientEmployee.ShouldBeEnabled), converter: inverseBoolConverter as IValueConverter));
            row.Children.Add(lockedCheckBox);

            var nameLabel = new Label
            {
                TextColor = Colors.Black,
                Padding = new Thickness(0, 5, 0, 0)
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            row.Children.Add(nameLabel);

            container.Children.Add(row);

            container.Children.Add(new BoxView
            {
                Color = Colors.Gray,
                WidthRequest = 1000,
                HeightRequest = 1
            });

            return container;
        });
    }
}
