/*
 * Creates a JobQuestionModal on each call. The caller either passes JobQuestionModalData or gets a
 * new default instance, so the modal always receives a data object.
 */
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Factories.PageFactories
{
    public class JobQuestionModalPageFactory : IPageFactory<JobQuestionModal, JobQuestionModalData>, IPageFactory<JobQuestionModal>
    {
        private readonly ViewModelFactory _viewModelFactory;

        public JobQuestionModalPageFactory(ViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public JobQuestionModal GetPage(JobQuestionModalData options)
        {
            return new JobQuestionModal(_viewModelFactory, options);
        }

        public JobQuestionModal GetPage()
        {
            // Reached directly or through PageFactory's fallback when no options-taking factory
            // matches.
            return new JobQuestionModal(_viewModelFactory, new JobQuestionModalData());
        }
    }
}
