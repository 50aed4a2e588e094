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

		var grid2 = new Grid();
		var verticalstacklayout = new VerticalStackLayout();

		var label = new Label
		{
			Text = "WOID: "
		};
		var label2 = new Label();
		label2.SetBinding(Label.TextProperty, "WorkOrderId");

		var horizontalstacklayout = new HorizontalStackLayout();
		horizontalstacklayout.Children.Add(label);
		horizontalstacklayout.Children.Add(label2);
		verticalstacklayout.Children.Add(horizontalstacklayout);

		var label3 = new Label
		{
			Text = "WO Date: "
		};
		var label4 = new Label();
		label4.SetBinding(Label.TextProperty, new Binding("WorkOrderDate", stringFormat: "{0:MM/dd/yyyy}"));

		var horizontalstacklayout2 = new HorizontalStackLayout();
		horizontalstacklayout2.Children.Add(label3);
		horizontalstacklayout2.Children.Add(label4);
		verticalstacklayout.Children.Add(horizontalstacklayout2);

		var label5 = new Label
		{
			Text = "Customer: "
		};
		var label6 = new Label();
		label6.SetBinding(Label.TextProperty, "Customer");

		var horizontalstacklayout3 = new HorizontalStackLayout();
		horizontalstacklayout3.Children.Add(label5);
		horizontalstacklayout3.Children.Add(label6);
		verticalstacklayout.Children.Add(horizontalstacklayout3);

		var label7 = new Label
		{
			Text = "Service: "
		};
		var label8 = new Label();
		label8.SetBinding(Label.TextProperty, "Service");

		var horizontalstacklayout4 = new HorizontalStackLayout();
		horizontalstacklayout4.Children.Add(label7);
		horizontalstacklayout4.Children.Add(label8);
		verticalstacklayout.Children.Add(horizontalstacklayout4);

		var horizontalstacklayout5 = new HorizontalStackLayout();
		horizontalstacklayout5.SetBinding(VisualElement.IsVisibleProperty, "ShowMemo");

		var label9 = new Label
		{
			Text = "Memo: "
		};
		var label10 = new Label();
		label10.SetBinding(Label.TextProperty, "WoMemo");

		horizontalstacklayout5.Children.Add(label9);
		horizontalstacklayout5.Children.Add(label10);
		verticalstacklayout.Children.Add(horizontalstacklayout5);

		var horizontalstacklayout6 = new HorizontalStackLayout();
		horizontalstacklayout6.SetBinding(VisualElement.IsVisibleProperty, "ShowSchedulerMemo");

		var label11 = new Label
		{
			Text = "Scheduler Memo: "
		};
		var label12 = new Label();
		label12.SetBinding(Label.TextProperty, "SchedulerMemo");

		horizontalstacklayout6.Children.Add(label11);
		horizontalstacklayout6.Children.Add(label12);
		verticalstacklayout.Children.Add(horizontalstacklayout6);

		grid2.Children.Add(verticalstacklayout);
		frame.Content = grid2;
		grid.Children.Add(frame);

		var imagebutton = new ImageButton
		{
			Source = ImageSource.FromFile("plus.svg")
		};

		imagebutton.SetValue(Grid.ColumnProperty, 1);
		imagebutton.WidthRequest = 25.0;
		imagebutton.HeightRequest = 35.0;
		imagebutton.Clicked += OnAddToQueue;

		var inverseBoolConverter = (IValueConverter)(Resources.TryGetValue("InverseBoolConverter", out var converter)
			? converter
			: Application.Current!.Resources["InverseBoolConverter"]);

		imagebutton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsQueued", converter: inverseBoolConverter));
		grid.Children.Add(imagebutton);

		var imagebutton2 = new ImageButton
		{
			Source = ImageSource.FromFile("check.svg")
		};

		imagebutton2.SetValue(Grid.ColumnProperty, 1);
		imagebutton2.WidthRequest = 25.0;
		imagebutton2.HeightRequest = 35.0;
		imagebutton2.Clicked += OnRemoveFromQueue;

		imagebutton2.SetBinding(VisualElement.IsVisibleProperty, "IsQueued");
		grid.Children.Add(imagebutton2);

		return grid;
	}
}
