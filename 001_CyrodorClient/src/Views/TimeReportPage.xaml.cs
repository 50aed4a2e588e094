/*
 * MAUI page that takes its binding context from a view-model factory and opens an external web
 * page in the system launcher when tapped.
 */
namespace Cyrodor.Client.Views;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

public partial class TimeReportPage : ContentPage
{
  /// <summary>
  /// Yields null if the binding context is replaced with something other than a
  /// TimeReportViewModel.
  /// </summary>
  public TimeReportViewModel ViewModel => this.BindingContext as TimeReportViewModel;
  public TimeReportPage(ViewModelFactory viewModelFactory)
	{
		this.InitializeComponent();
		this.BindingContext = viewModelFactory.Get<TimeReportViewModel>();
	}
  public void OnTapGestureRecognizerTapped(object sender, EventArgs e)
  {
    Launcher.Default.OpenAsync("https://time.example");
  }
}
