/*
 * Loads the active job for the work order in WorkOrderId, picks a unit of measure from the job's
 * type, and loads the job's material entry or builds a new one. SaveMaterial stages that entry and
 * the job with ContainsMaterial set, posts both to the server, and writes them locally only after
 * the reply checks out. WorkOrderId must be set before InitAsync, and InitAsync must finish before
 * SaveMaterial, which relies on JobEntry and MaterialEntry being non-null.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cyrodor.Client.ViewModels;

public class MaterialViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Each method creates its own short-lived context from these factories and disposes it before
    /// returning, so no entity stays tracked between calls.
    /// </summary>
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private readonly ApiJobSubmissionService _apiJobSubmissionService;

    public ClientJobEntry? JobEntry
    {
        get => _jobEntry;
        set
        {
            if (_jobEntry == value) return;
            _jobEntry = value;
            OnPropertyChanged();
        }
    }

    public ClientMaterialEntry? MaterialEntry
    {
        get => _materialEntry;
        set
        {
            if (_materialEntry == value) return;
            _materialEntry = value;
            OnPropertyChanged();
        }
    }

    public double? CurrentMaterialQuantity
    {
        get => _materialQuantity;
        set
        {
            // Nullable.Equals treats two nulls as equal, so setting null over null raises no
            // change event.
            if (Nullable.Equals(_materialQuantity, value)) return;
            _materialQuantity = value;
            OnPropertyChanged();
        }
    }

    public int WorkOrderId
    {
        get => _workOrderId;
        set
        {
            if (_workOrderId == value) return;
            _workOrderId = value;
            OnPropertyChanged();
        }
    }

    public UnitOfMeasure Uom
    {
        get => _uom;
        set
        {
            if (_uom == value) return;
            _uom = value;
            OnPropertyChanged();
        }
    }

    private ClientJobEntry? _jobEntry;
    private int _workOrderId;
    private UnitOfMeasure _uom;
    /// <summary>
    /// Until InitAsync runs, bindings see an empty entry and a quantity of 0 rather than null.
    /// </summary>
    private ClientMaterialEntry? _materialEntry = new();
    private double? _materialQuantity = 0;

	public MaterialViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext, ApiJobSubmissionService apiJobSubmissionService)
	{
        _readContext = readContext;
        _writeContext = writeContext;
        _apiJobSubmissionService = apiJobSubmissionService;
	}

    public async Task InitAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        // FirstAsync throws when no active job matches WorkOrderId, so InitAsync fails instead of
        // continuing with a null job.
        JobEntry = await readContext.Jobs.FirstAsync(i => i.WorkOrderId == WorkOrderId && i.Status == JobStatus.Active);
        // GetUom reads JobEntry, so it has to run after the job is loaded.
        Uom = GetUom();
        MaterialEntry = await readContext.Materials.FirstOrDefaultAsync(i => i.JobId.Equals(JobEntry!.UniqueId));

        // Missing entry gives 0; an entry with Quantity 12.5 gives 12.5.
        CurrentMaterialQuantity = MaterialEntry?.Quantity ?? 0;
        var employee = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);
        // Id 0 marks the entry as not yet stored, which makes SaveMaterial add it instead of
        // updating it.
        if (MaterialEntry is null)
            MaterialEntry = new ClientMaterialEntry { Id = 0, JobId = JobEntry!.UniqueId, Quantity = CurrentMaterialQuantity ?? 0, UnitOfMeasure = Uom, WorkId = JobEntry.WorkOrderId, EmpId = JobEntry.EmployeeId };
    }

    /// <summary>
    /// Install and Transfer map to Length, Hang to FeetOverPole, and every other type, or a null
    /// job, to Friction.
    /// </summary>
    private UnitOfMeasure GetUom()
    {
        return JobEntry?.Type switch
        {
            Domain.Enums.JobType.Remove => UnitOfMeasure.Friction,
            Domain.Enums.JobType.Install => UnitOfMeasure.Length,
            Domain.Enums.JobType.Hang => UnitOfMeasure.FeetOverPole,
            Domain.Enums.JobType.Transfer => UnitOfMeasure.Length,
            Domain.Enums.JobType.Other => UnitOfMeasure.Friction,
            Domain.Enums.JobType.Traveling => UnitOfMeasure.Friction,
            Domain.Enums.JobType.ReRun => UnitOfMeasure.Friction,
            _ => UnitOfMeasure.Friction,
        };
    }

    public async Task<bool> SaveMaterial()
    {
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // update db: a stored entry is updated, whatever quantity it was stored with
        if (MaterialEntry!.Id > 0)
            writeContext.Update(MaterialEntry);
        else
            await writeContext.AddAsync(MaterialEntry!);

        // The copy replaces JobEntry, which raises PropertyChanged, and the copy is then staged
        // for update.
        JobEntry = JobEntry! with { ContainsMaterial = true };
        writeContext.Update(JobEntry);

        // The payload carries exactly one job and one material entry.
        var submissionData = new ClientSubmissionEntry();
        submissionData.JobEntries = new List<ClientJobEntry>([JobEntry]);
        submissionData.MaterialEntries = new List<ClientMaterialEntry>([MaterialEntry!]);

        // The server reply must carry exactly one material entry. Otherwise, or when the server
        // cannot be reached, this returns false before SaveChangesAsync, and the tracked changes
        // are never written locally.
        ClientSubmissionEntry postResult;
        try
        {
            postResult = await _apiJobSubmissionService.SubmitJobTransaction(submissionData);
        }
        catch (Exception)
        {
            return false;
        }
        if (postResult.MaterialEntries.Count != 1)
            return false;

        // Both the material and the job changes are committed in this single call.
        await writeContext.SaveChangesAsync();

        return true;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}
