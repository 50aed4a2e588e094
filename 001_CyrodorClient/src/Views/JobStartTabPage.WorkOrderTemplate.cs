using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Cyrodor.Client.Views;

public partial class JobStartTabPage : ContentPage
{
	private object LoadWorkOrderTemplate()
	{
		var grid = new Grid
		{
			Padding = new Thickness(0, 0, 0, 10)
		};

		grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));

		var frame = new Frame
		{
			BorderColor = Colors.Gray,
			CornerRadius = 5.0f,
			Padding = new Thickness(8)
		};

		frame.SetValue(Grid.ColumnProperty, 0);
		{
			var tapGesture = new TapGestureRecognizer();
			tapGesture.Tapped += OnWorkOrderTapped;
			frame.GestureRecognizers.Add(tapGesture);
		}

		var contentGrid = new Grid();
		var details = new VerticalStackLayout();

		var workOrderIdCaption = new Label
		{
			Text = "WOID: "
		};
		var workOrderIdLabel = new Label();
		workOrderIdLabel.SetBinding(Label.TextProperty, "WorkOrderId");

		var workOrderIdRow = new HorizontalStackLayout();
		workOrderIdRow.Children.Add(workOrderIdCaption);
		workOrderIdRow.Children.Add(workOrderIdLabel);
		details.Children.Add(workOrderIdRow);

		var workOrderDateCaption = new Label
		{
			Text = "WO Date: "
		};
		var workOrderDateLabel = new Label();
		workOrderDateLabel.SetBinding(Label.TextProperty, new Binding("WorkOrderDate", stringFormat: "{0:MM/dd/yyyy}"));

		var workOrderDateRow = new HorizontalStackLayout();
		workOrderDateRow.Children.Add(workOrderDateCaption);
		workOrderDateRow.Children.Add(workOrderDateLabel);
		details.Children.Add(workOrderDateRow);

		var customerCaption = new Label
		{
			Text = "Customer: "
		};
		var customerLabel = new Label();
		customerLabel.SetBinding(Label.TextProperty, "Customer");

		var customerRow = new HorizontalStackLayout();
		customerRow.Children.Add(customerCaption);
		customerRow.Children.Add(customerLabel);
		details.Children.Add(customerRow);

		var serviceCaption = new Label
		{
			Text = "Service: "
		};
		var serviceLabel = new Label();
		serviceLabel.SetBinding(Label.TextProperty, "Service");

		var serviceRow = new HorizontalStackLayout();
		serviceRow.Children.Add(serviceCaption);
		serviceRow.Children.Add(serviceLabel);
		details.Children.Add(serviceRow);

		var memoRow = new HorizontalStackLayout();
		memoRow.SetBinding(VisualElement.IsVisibleProperty, "ShowMemo");

		var memoCaption = new Label
		{
			Text = "Memo: "
		};
		var memoLabel = new Label();
		memoLabel.SetBinding(Label.TextProperty, "WoMemo");

		memoRow.Children.Add(memoCaption);
		memoRow.Children.Add(memoLabel);
		details.Children.Add(memoRow);

		var schedulerMemoRow = new HorizontalStackLayout();
		schedulerMemoRow.SetBinding(VisualElement.IsVisibleProperty, "ShowSchedulerMemo");

		var schedulerMemoCaption = new Label
		{
			Text = "Scheduler Memo: "
		};
		var schedulerMemoLabel = new Label();
		schedulerMemoLabel.SetBinding(Label.TextProperty, "SchedulerMemo");

		schedulerMemoRow.Children.Add(schedulerMemoCaption);
		schedulerMemoRow.Children.Add(schedulerMemoLabel);
		details.Children.Add(schedulerMemoRow);

		contentGrid.Children.Add(details);
		frame.Content = contentGrid;
		grid.Children.Add(frame);

		var addToQueueButton = new ImageButton
		{
			Source = ImageSource.FromFile("plus.svg")
		};

		addToQueueButton.SetValue(Grid.ColumnProperty, 1);
		addToQueueButton.WidthRequest = 25.0;
		addToQueueButton.HeightRequest = 35.0;
		addToQueueButton.Clicked += OnAddToQueue;

		var inverseBoolConverter = (IValueConverter)(Resources.TryGetValue("InverseBoolConverter", out var converter)
			? converter
			: Application.Current!.Resources["InverseBoolConverter"]);

		addToQueueButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsQueued", converter: inverseBoolConverter));
		grid.Children.Add(addToQueueButton);

		var removeFromQueueButton = new ImageButton
		{
			Source = ImageSource.FromFile("check.svg")
		};

		removeFromQueueButton.SetValue(Grid.ColumnProperty, 1);
		removeFromQueueButton.WidthRequest = 25.0;
		removeFromQueueButton.HeightRequest = 35.0;
		removeFromQueueButton.Clicked += OnRemoveFromQueue;

		removeFromQueueButton.SetBinding(VisualElement.IsVisibleProperty, "IsQueued");
		grid.Children.Add(removeFromQueueButton);

		return grid;
	}
}
