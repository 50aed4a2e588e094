namespace Cyrodor.Client.Factories.ViewModelFactories
{
    /// <summary>
    /// What every view model factory is registered as; ViewModelFactory picks the one for the view model asked for.
    /// </summary>
    public interface IViewModelFactory
    {
    }

    public interface IViewModelFactory<out T> : IViewModelFactory
    {
        T GetViewModel();
    }
}
