/*
 * Creates a JobStartTabPage with both shared factories so the tab page can build its own view
 * model and open further pages. Callers may pass JobStartPageOptions.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class JobStartTabPageFactory : IPageFactory<JobStartTabPage, JobStartPageOptions>, IPageFactory<JobStartTabPage>
    {
        private readonly ViewModelFactory _viewModelFactory;
        private readonly PageFactory _pageFactory;

        public JobStartTabPageFactory(
            ViewModelFactory viewModelFactory,
            PageFactory pageFactory)
        {
            _viewModelFactory = viewModelFactory;
            _pageFactory = pageFactory;
        }

        public JobStartTabPage GetPage(JobStartPageOptions options)
        {
            return new JobStartTabPage(_viewModelFactory, _pageFactory, options);
        }

        public JobStartTabPage GetPage()
        {
            // Unlike most sibling factories, this path passes null rather than constructing
            // default options, so the page gets no options object here.
            return new JobStartTabPage(_viewModelFactory, _pageFactory, null);
        }
    }
}
