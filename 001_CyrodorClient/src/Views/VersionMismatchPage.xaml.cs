/*
 * Gets its view model from the factory, starts the view model's async setup while constructing,
 * and opens a download page in the system browser on click.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views;

public partial class VersionMismatchPage : ContentPage
{
    public VersionMismatchViewModel ViewModel => BindingContext as VersionMismatchViewModel;

    public VersionMismatchPage(ViewModelFactory 
        viewModelFactory)
    {
        InitializeComponent();
        BindingContext = viewModelFactory.Get<VersionMismatchViewModel>();
        // Not awaited, so the constructor returns and the page can show before the view model's
        // setup finishes.
        InitAsync();
    }

    public async Task InitAsync()
    {
        await ViewModel.InitAsync();
    }

    async void OnDownloadClicked(object sender, EventArgs e)
    {
        await Browser.OpenAsync("http://downloads.example", BrowserLaunchMode.SystemPreferred);
    }
}
