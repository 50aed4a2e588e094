/*
 * Creates a JobStopPage with both lookup factories, so the page can open other pages. Options are
 * optional for the caller.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class JobStopPageFactory : IPageFactory<JobStopPage, JobStopPageOptions>, IPageFactory<JobStopPage>
    {
        private readonly PageFactory _pageFactory;
        private readonly ViewModelFactory _viewModelFactory;

        public JobStopPageFactory(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            _pageFactory = pageFactory;
            _viewModelFactory = viewModelFactory;
        }

        public JobStopPage GetPage(JobStopPageOptions options)
        {
            return new JobStopPage(_pageFactory, _viewModelFactory, options);
        }

        public JobStopPage GetPage()
        {
            // When called without options, the page gets JobStopPageOptions constructed from 0,
            // never null.
            return new JobStopPage(_pageFactory, _viewModelFactory, new JobStopPageOptions(0));
        }
    }
}
