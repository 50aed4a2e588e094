/*
 * Builds TimeReportViewModel instances from the read context factory alone.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class TimeReportViewModelFactory : IViewModelFactory<TimeReportViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;

        public TimeReportViewModelFactory(IDbContextFactory<CyrodorReadContext> readContext)
        {
            _readContext = readContext;
        }

        /// <summary>
        /// Each call returns a new view model sharing one read factory reference.
        /// </summary>
        public TimeReportViewModel GetViewModel()
        {
            return new TimeReportViewModel(_readContext);
        }
    }
}
