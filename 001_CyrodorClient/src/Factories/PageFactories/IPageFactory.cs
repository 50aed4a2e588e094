namespace Cyrodor.Client.Factories.PageFactories
{
    /// <summary>
    /// What every page factory is registered as; PageFactory picks the one for the page asked for.
    /// </summary>
    public interface IPageFactory
    {
    }

    public interface IPageFactory<out T> : IPageFactory
    {
        T GetPage();
    }

    public interface IPageFactory<out T, K> : IPageFactory
    {
        T GetPage(K options);
    }
}
