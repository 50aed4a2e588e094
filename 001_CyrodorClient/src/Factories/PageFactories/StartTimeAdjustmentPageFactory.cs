/*
 * Creates a StartTimeAdjustmentModal on each call, with caller options or default ones, so the
 * modal always receives an options object.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class StartTimeAdjustmentPageFactory : IPageFactory<StartTimeAdjustmentModal, StartTimeAdjustmentPageOptions>, IPageFactory<StartTimeAdjustmentModal>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public StartTimeAdjustmentPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public StartTimeAdjustmentModal GetPage(StartTimeAdjustmentPageOptions options)
        {
            return new StartTimeAdjustmentModal(_viewModelFactory, options);
        }

        public StartTimeAdjustmentModal GetPage()
        {
            // Used when no options are given, including PageFactory's fallback from an options
            // request that no other factory serves; the options are constructed from 0.
            return new StartTimeAdjustmentModal(_viewModelFactory, new StartTimeAdjustmentPageOptions(0));
        }
    }
}
