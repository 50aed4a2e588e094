/*
 * Builds the job-start page in code: a tab view with a manual-entry form and a pull-to-refresh
 * dispatch list, both bound to the binding context, plus a busy overlay drawn above while IsBusy.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Cyrodor.Client.Converters;
using Cyrodor.Client.Data.Extensions;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Telerik.Maui.Controls;
namespace Cyrodor.Client.Views
{
	public partial class JobStartTabPage : ContentPage
	{
		private RadTabView tabView;

		/// <summary>
		/// Gets the localized-text binding for a resource name from the translate markup extension.
		/// </summary>
		private static BindingBase Translate(string name)
		{
			IMarkupExtension<BindingBase> extension = new XamlTranslateExtension { Name = name };
			return extension.ProvideValue(null);
		}

		private void InitializeComponent()
		{
			SetBinding(TitleProperty, Translate("JobStartTitle"));
			BackgroundColor = Colors.White;
			Resources.Add("InverseBoolConverter", new InverseBoolConverter());

			var disabledState = new VisualState { Name = "Disabled" };
			disabledState.Setters.Add(new Setter { Property = TabViewHeaderItem.TextColorProperty, Value = Color.FromArgb("#61000000") });

			var selectedState = new VisualState { Name = "Selected" };
			selectedState.Setters.Add(new Setter { Property = TabViewHeaderItem.TextColorProperty, Value = new Microsoft.Maui.Controls.Internals.DynamicResource("PrimaryColor") });
			selectedState.Setters.Add(new Setter { Property = TabViewContentBase.BorderColorProperty, Value = new Microsoft.Maui.Controls.Internals.DynamicResource("PrimaryColor") });

			var commonStates = new VisualStateGroup { Name = "CommonStates" };
			commonStates.States.Add(new VisualState { Name = "Normal" });
			commonStates.States.Add(disabledState);
			commonStates.States.Add(selectedState);

			var headerItemStyle = new Style(typeof(TabViewHeaderItem));
			headerItemStyle.Setters.Add(new Setter { Property = TabViewHeaderItem.FontAttributesProperty, Value = FontAttributes.Bold });
			headerItemStyle.Setters.Add(new Setter { Property = TabViewHeaderItem.TextColorProperty, Value = Color.FromArgb("#99000000") });
			headerItemStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList { commonStates } });

			tabView = new RadTabView { HeaderItemStyle = headerItemStyle };

			// Manual entry tab
			var manualEntryGrid = new Grid
			{
				HeightRequest = 500,
				WidthRequest = 300,
				BackgroundColor = Colors.White,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				RowDefinitions =
				{
					new RowDefinition(new GridLength(60)),
					new RowDefinition(new GridLength(80)),
					new RowDefinition(new GridLength(50)),
					new RowDefinition(GridLength.Star),
					new RowDefinition(new GridLength(90))
				}
			};
			manualEntryGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)Resources["InverseBoolConverter"]));

			var jobTypePicker = new Picker { TitleColor = Colors.Black, TextColor = Colors.Gray };
			jobTypePicker.SetBinding(Picker.TitleProperty, Translate("JobTypeLabel"));
			jobTypePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("JobTypes"));
			jobTypePicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedJobTypeString", BindingMode.TwoWay));
			Grid.SetRow(jobTypePicker, 0);
			manualEntryGrid.Children.Add(jobTypePicker);

			var workOrderEntry = new Entry
			{
				Margin = new Thickness(0, 10, 0, 25),
				PlaceholderColor = Colors.Gray,
				TextColor = Colors.Gray,
				Keyboard = Keyboard.Numeric
			};
			workOrderEntry.SetBinding(Entry.PlaceholderProperty, Translate("WoidLabel"));
			workOrderEntry.SetBinding(Entry.TextProperty, new Binding("WorkOrderId"));
			Grid.SetRow(workOrderEntry, 1);
			manualEntryGrid.Children.Add(workOrderEntry);

			var availableCrewLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 15,
				Margin = new Thickness(0, 0, 0, 15)
			};
			availableCrewLabel.SetBinding(Label.TextProperty, Translate("AvailableCrewLabel"));
			Grid.SetRow(availableCrewLabel, 2);
			manualEntryGrid.Children.Add(availableCrewLabel);

			var crewMembersView = new CollectionView
			{
				ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Vertical),
				EmptyView = "No items to display",
				ItemTemplate = CreateEmployeeTemplate()
			};
			crewMembersView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("CrewMembers", BindingMode.TwoWay));
			Grid.SetRow(crewMembersView, 3);
			manualEntryGrid.Children.Add(crewMembersView);

			var buttonsGrid = new Grid
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star)
				}
			};
			Grid.SetRow(buttonsGrid, 4);

			var startButton = new Button { Margin = new Thickness(20) };
			startButton.SetBinding(Button.TextProperty, Translate("StartLabel"));
			startButton.Clicked += OnStartJobClicked;
			Grid.SetColumn(startButton, 0);
			buttonsGrid.Children.Add(startButton);

			var cancelButton = new Button { Margin = new Thickness(20) };
			cancelButton.SetBinding(Button.TextProperty, Translate("InfoMessageCancel"));
			cancelButton.Clicked += OnCancelClicked;
			Grid.SetColumn(cancelButton, 1);
			buttonsGrid.Children.Add(cancelButton);

			manualEntryGrid.Children.Add(buttonsGrid);

			var manualEntryTab = new TabViewItem { Content = manualEntryGrid };
			manualEntryTab.SetBinding(TabViewItem.HeaderTextProperty, Translate("ManualEntryTitle"));
			tabView.Items.Add(manualEntryTab);

			// Dispatch tab
			var dateRangeLabel = new Label { Padding = new Thickness(0, 3, 0, 0) };
			dateRangeLabel.SetBinding(Label.TextProperty, Translate("DateRange"));

			var startDatePicker = new DatePicker { HeightRequest = 37, TextColor = Colors.Black };
			startDatePicker.SetBinding(DatePicker.DateProperty, new Binding("DispatchStartDate"));
			startDatePicker.MinimumDate = DateTimeExtensions.FirstDayOfCurrentMonth;
			startDatePicker.MaximumDate = DateTimeExtensions.LastDayOfCurrentMonth;

			var separator = new BoxView
			{
				HeightRequest = 1,
				WidthRequest = 10,
				Color = Colors.Black,
				Margin = new Thickness(10, 0, 10, 0)
			};

			var endDatePicker = new DatePicker { HeightRequest = 37, TextColor = Colors.Black };
			endDatePicker.SetBinding(DatePicker.DateProperty, new Binding("DispatchEndDate"));
			endDatePicker.MinimumDate = DateTimeExtensions.FirstDayOfCurrentMonth;
			endDatePicker.MaximumDate = DateTimeExtensions.LastDayOfCurrentMonth;

			var filterButton = new ImageButton
			{
				Source = ImageSource.FromFile("filter"),
				HeightRequest = 20,
				WidthRequest = 50
			};
			filterButton.Clicked += OpenFilterPage;

			var dateRangeLayout = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
			dateRangeLayout.Children.Add(dateRangeLabel);
			dateRangeLayout.Children.Add(startDatePicker);
			dateRangeLayout.Children.Add(separator);
			dateRangeLayout.Children.Add(endDatePicker);
			dateRangeLayout.Children.Add(filterButton);

			var pullDownLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.End,
				TextColor = Colors.Gray,
				FontSize = 12
			};
			pullDownLabel.SetBinding(Label.TextProperty, Translate("PullDownLabel"));

			var filterLayout = new VerticalStackLayout();
			filterLayout.Children.Add(dateRangeLayout);
			filterLayout.Children.Add(pullDownLabel);

			var filterFrame = new Frame
			{
				VerticalOptions = LayoutOptions.Start,
				CornerRadius = 10,
				HasShadow = true,
				BorderColor = Colors.Gray,
				BackgroundColor = Colors.WhiteSmoke,
				HeightRequest = 115,
				Content = filterLayout
			};

			var workOrdersView = new CollectionView
			{
				ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical),
				ItemTemplate = new DataTemplate(LoadWorkOrderTemplate)
			};
			workOrdersView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("WorkOrders"));

			var workOrdersGrid = new Grid();
			workOrdersGrid.Children.Add(workOrdersView);

			var refreshView = new RefreshView { Content = workOrdersGrid };
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
			refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshCommand"));
			refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "PrimaryColor");

			var refreshContainer = new Grid { Margin = new Thickness(10, 110, 10, 10) };
			refreshContainer.Children.Add(refreshView);

			var dispatchGrid = new Grid();
			dispatchGrid.Children.Add(filterFrame);
			dispatchGrid.Children.Add(refreshContainer);

			var dispatchTab = new TabViewItem { Content = dispatchGrid };
			dispatchTab.SetBinding(TabViewItem.HeaderTextProperty, Translate("DispatchTitle"));
			tabView.Items.Add(dispatchTab);

			// Busy overlay
			var activityIndicator = new ActivityIndicator
			{
				HeightRequest = 200,
				WidthRequest = 200,
				HorizontalOptions = LayoutOptions.Center
			};
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
			activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "PrimaryColor");

			var busyMessageLabel = new Label { HorizontalOptions = LayoutOptions.Center };
			busyMessageLabel.SetBinding(Label.TextProperty, new Binding("BusyMessage"));

			var busyLayout = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center };
			busyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
			busyLayout.Children.Add(activityIndicator);
			busyLayout.Children.Add(busyMessageLabel);

			var busyGrid = new Grid
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = Colors.White
			};
			busyGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
			busyGrid.Children.Add(busyLayout);

			var rootGrid = new Grid();
			rootGrid.Children.Add(tabView);
			rootGrid.Children.Add(busyGrid);

			Content = rootGrid;
		}
	}
}
