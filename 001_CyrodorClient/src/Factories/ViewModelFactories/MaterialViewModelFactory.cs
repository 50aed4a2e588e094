/*
 * Builds MaterialViewModel instances from the read and write context factories and the job
 * submission API service. This file uses a file-scoped namespace, unlike its neighbours, but the
 * structure is the same.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories;

public class MaterialViewModelFactory : IViewModelFactory<MaterialViewModel>
{
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private readonly ApiJobSubmissionService _apiJobSubmissionService;

    public MaterialViewModelFactory(
        IDbContextFactory<CyrodorReadContext> readContext,
        IDbContextFactory<CyrodorWriteContext> writeContext,
        ApiJobSubmissionService apiJobSubmissionService)
    {
        _readContext = readContext;
        _writeContext = writeContext;
        _apiJobSubmissionService = apiJobSubmissionService;
    }

    /// <summary>
    /// A new view model is created on every call, with the context factories passed before the
    /// submission service.
    /// </summary>
    public MaterialViewModel GetViewModel()
    {
        return new MaterialViewModel(_readContext, _writeContext, _apiJobSubmissionService);
    }
}
