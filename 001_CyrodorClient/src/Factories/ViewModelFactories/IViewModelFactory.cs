namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public interface IViewModelFactory<out T> : IViewModelFactory
    {
        T GetViewModel();
    }
}
