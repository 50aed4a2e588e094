/*
 * Creates a new TimeReportPage on each call. There is no options overload, so PageFactory falls
 * back here when options are passed.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class TimeReportPageFactory : IPageFactory<TimeReportPage>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public TimeReportPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public TimeReportPage GetPage()
        {
            return new TimeReportPage(_viewModelFactory);
        }
    }
}
