namespace Cyrodor.Client.Factories.PageFactories
{
    public interface IPageFactory<out T> : IPageFactory
    {
        T GetPage();
    }

    public interface IPageFactory<out T, K> : IPageFactory
    {
        T GetPage(K options);
    }
}
