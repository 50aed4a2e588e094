/*
 * Resolves a view model by taking every registered IViewModelFactory from the service provider and
 * using the first that matches the requested type.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class ViewModelFactory
    {
        private readonly IServiceProvider _provider;

        public ViewModelFactory(IServiceProvider provider)
        {
            _provider = provider;
        }

        public T Get<T>()
        {
            var factories = _provider.GetServices<IViewModelFactory>();
            var factory = factories.FirstOrDefault(i => i is IViewModelFactory<T>) as IViewModelFactory<T>;

            if (factory == null)
            {
                // With no matching factory, this throws an ArgumentNullException rather than
                // returning null.
                throw new ArgumentNullException("factory");
            }

            return factory.GetViewModel();
        }
    }
}
