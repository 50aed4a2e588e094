/*
 * Resolves a page by asking the service provider for every registered IPageFactory. It then uses
 * the first one whose generic interface matches the requested page type.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class PageFactory
    {
        private readonly IServiceProvider _provider;

        public PageFactory(IServiceProvider provider)
        {
            _provider = provider;
        }

        public T Get<T>()
        {
            var factories = _provider.GetServices<IPageFactory>();
            // The first match wins, so registration order decides between two factories that both
            // match T.
            var factory = factories.FirstOrDefault(i => i is IPageFactory<T>) as IPageFactory<T>;

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            return factory.GetPage();
        }

        public T Get<T, K>(K options)
        {
            var factories = _provider.GetServices<IPageFactory>();
            var factory = factories.FirstOrDefault(i => i is IPageFactory<T, K>) as IPageFactory<T, K>;

            if (factory == null)
            {
                // With no options-taking factory for exactly T and K, the options are dropped and
                // the parameterless lookup is tried; it throws if that fails too.
                return Get<T>();
            }

            return factory.GetPage(options);
        }
    }
}
