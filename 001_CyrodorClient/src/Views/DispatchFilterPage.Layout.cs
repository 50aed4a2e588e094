/*
 * Builds the dispatch filter page in code as a scrolling grid. The grid holds a memo checkbox,
 * three collapsible text filters, a collapsible security-location list and a Done button that
 * calls CloseFilterPage. Shared helpers create each section's heading, separators and arrow
 * buttons. Every visible string is a binding returned by Translate. Show/hide state lives in
 * boolean binding-context properties such as ShowCustomerField, and the toggle handlers are wired
 * to the arrows.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Cyrodor.Client.Converters;
using Cyrodor.Client.Services;

namespace Cyrodor.Client.Views
{
	public partial class DispatchFilterPage : ContentPage
	{
		private void InitializeComponent()
		{
			var inverseBoolConverter = new InverseBoolConverter();

			this.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
			this.SetBinding(Page.TitleProperty, Translate("DispatchFiltersTitle"));
			this.Resources.Add("InverseBoolConverter", inverseBoolConverter);

			var mainGrid = new Grid { RowSpacing = 5d };
			mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(40d)));
			mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(100d)));
			mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(100d)));
			mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(100d)));
			mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
			mainGrid.RowDefinitions.Add(new RowDefinition(new GridLength(50d)));

			// Memo toggle
			var memoGrid = CreateSectionGrid(0, false);
			memoGrid.Children.Add(CreateSeparator(0));
			memoGrid.Children.Add(CreateSectionLabel("MemoLabel"));
			var memoCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End };
			Grid.SetRow(memoCheckBox, 1);
			memoCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("ShowMemo"));
			memoCheckBox.SetDynamicResource(CheckBox.ColorProperty, "PrimaryColor");
			memoGrid.Children.Add(memoCheckBox);
			memoGrid.Children.Add(CreateSeparator(2));
			mainGrid.Children.Add(memoGrid);

			// Customer filter
			var customerGrid = CreateFilterSection(1, "CustomerLabel", ShowCustomerFilter, "ShowCustomerField", inverseBoolConverter);
			customerGrid.Children.Add(CreateFilterEntry("CustomerFilter", "CustomerValueLabel", "ShowCustomerField"));
			mainGrid.Children.Add(customerGrid);

			// Service filter
			var serviceGrid = CreateFilterSection(2, "ServiceLabel", ShowServiceFilter, "ShowServiceField", inverseBoolConverter);
			serviceGrid.Children.Add(CreateFilterEntry("ServiceFilter", "ServiceValueLabel", "ShowServiceField"));
			mainGrid.Children.Add(serviceGrid);

			// Crew foreman filter
			var crewForemanGrid = CreateFilterSection(3, "CrewForemanLabel", ShowCrewForemanFilter, "ShowCrewForemanField", inverseBoolConverter);
			crewForemanGrid.Children.Add(CreateFilterEntry("CrewForemanFilter", "CrewForemanValueLabel", "ShowCrewForemanField"));
			mainGrid.Children.Add(crewForemanGrid);

			// Security locations
			var locationsGrid = CreateFilterSection(4, "LocationsLabel", ShowLocationGrid, "ShowLocations", inverseBoolConverter);
			var locationsView = new CollectionView
			{
				ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Vertical),
				Margin = new Thickness(10d, 0d, 10d, 0d),
				ItemTemplate = CreateSecurityLocationTemplate(),
			};
			Grid.SetRow(locationsView, 3);
			locationsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SecurityLocations", BindingMode.TwoWay));
			locationsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLocations"));
			locationsGrid.Children.Add(locationsView);
			mainGrid.Children.Add(locationsGrid);

			var doneButton = new Button
			{
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 40d,
				WidthRequest = 65d,
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(0d, 0d, 0d, 10d),
			};
			Grid.SetRow(doneButton, 5);
			doneButton.SetBinding(Button.TextProperty, Translate("DoneButton"));
			doneButton.Clicked += CloseFilterPage;
			mainGrid.Children.Add(doneButton);

			var scrollView = new ScrollView { Content = mainGrid };
			this.SetValue(ContentPage.ContentProperty, scrollView);
		}

		/// <summary>
		/// Both arrows bind to the same visibility path. The down arrow uses the inverse converter,
		/// so it shows while the field is hidden, and the up arrow shows while it is visible. Both
		/// run the same toggle handler.
		/// </summary>
		private static Grid CreateFilterSection(int row, string labelKey, EventHandler toggle, string visibilityPath, IValueConverter inverseBoolConverter)
		{
			var grid = CreateSectionGrid(row, true);
			grid.Children.Add(CreateSeparator(0));
			grid.Children.Add(CreateSectionLabel(labelKey));
			grid.Children.Add(CreateToggleButton("angle_down.svg", 50d, toggle, visibilityPath, inverseBoolConverter));
			grid.Children.Add(CreateToggleButton("angle_up.svg", 35d, toggle, visibilityPath, null));
			grid.Children.Add(CreateSeparator(2));
			return grid;
		}

		/// <summary>
		/// Rows are separator (10), label and arrows (20), separator (10), then an optional star
		/// row 3, which is the row callers give the entry or list.
		/// </summary>
		private static Grid CreateSectionGrid(int row, bool withFieldRow)
		{
			var grid = new Grid();
			Grid.SetRow(grid, row);
			grid.RowDefinitions.Add(new RowDefinition(new GridLength(10d)));
			grid.RowDefinitions.Add(new RowDefinition(new GridLength(20d)));
			grid.RowDefinitions.Add(new RowDefinition(new GridLength(10d)));
			if (withFieldRow)
				grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
			return grid;
		}

		private static BoxView CreateSeparator(int row)
		{
			var separator = new BoxView
			{
				Color = Colors.Gray,
				WidthRequest = 1000d,
				HeightRequest = 1d,
			};
			Grid.SetRow(separator, row);
			return separator;
		}

		private static Label CreateSectionLabel(string translationKey)
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				FontAttributes = FontAttributes.Bold,
				Padding = new Thickness(10d, 0d, 0d, 0d),
			};
			Grid.SetRow(label, 1);
			label.SetBinding(Label.TextProperty, Translate(translationKey));
			return label;
		}

		private static ImageButton CreateToggleButton(string source, double height, EventHandler clicked, string visibilityPath, IValueConverter converter)
		{
			var button = new ImageButton
			{
				Source = ImageSource.FromFile(source),
				WidthRequest = 20d,
				HeightRequest = height,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0d, 0d, 10d, 0d),
			};
			Grid.SetRow(button, 1);
			button.Clicked += clicked;
			button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: converter));
			return button;
		}

		private static Entry CreateFilterEntry(string textPath, string placeholderKey, string visibilityPath)
		{
			var entry = new Entry
			{
				PlaceholderColor = new Color(0.5019608f, 0.5019608f, 0.5019608f, 1f),
				TextColor = new Color(0.5019608f, 0.5019608f, 0.5019608f, 1f),
			};
			Grid.SetRow(entry, 3);
			entry.SetBinding(Entry.TextProperty, new Binding(textPath));
			entry.SetBinding(Entry.PlaceholderProperty, Translate(placeholderKey));
			entry.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));
			return entry;
		}

		private static BindingBase Translate(string name)
		{
			// Uses the extension's typed ProvideValue with a null service provider and returns its
			// binding.
			return ((IMarkupExtension<BindingBase>)new XamlTranslateExtension { Name = name }).ProvideValue(null);
		}
	}
}
