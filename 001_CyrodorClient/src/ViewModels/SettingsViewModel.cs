/*
 * Backs a settings screen. It loads the stored user settings, sends finished or failed jobs with
 * their materials to the server, logs the current crew member out, syncs the crew list with the
 * server in both directions, and clears the cache. Every method opens its own short-lived
 * contexts, reading through the read-context factory and saving through the write-context factory.
 * The constructor starts loading Settings without waiting, so Settings can be null until that load
 * ends and raises PropertyChanged. UpdateIsDisplayingCrew relies on that load having finished.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.ApplicationModel;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;

namespace Cyrodor.Client.ViewModels
{
    public class SettingsViewModel : INotifyPropertyChanged
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly ApiEmployeeService _apiEmployeeService;
        private readonly ApiUserSettingsService _apiUserSettingsService;
        private readonly IClearCacheServiceHandler _clearCacheServiceHandler;
        private ClientUserSettings? _settings;

        public event PropertyChangedEventHandler? PropertyChanged;

        public SettingsViewModel(IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext, ApiJobSubmissionService apiJobSubmissionService,
            ApiEmployeeService apiEmployeeService, ApiUserSettingsService apiUserSettingsService,
            IClearCacheServiceHandler clearCacheServiceHandler)
        {
            _readContext = readContext;
            _writeContext = writeContext;
            _apiJobSubmissionService = apiJobSubmissionService;
            _apiEmployeeService = apiEmployeeService;
            _apiUserSettingsService = apiUserSettingsService;
            _clearCacheServiceHandler = clearCacheServiceHandler;
            // The task is not awaited, so the constructor returns before Settings is set, and any
            // exception from the load is not seen here.
            InitAsync();
        }

        public ClientUserSettings? Settings
        {
            get => _settings;
            set
            {
                // Uses the type's == operator, so assigning an equal value raises no notification.
                if (_settings == value)
                    return;
                _settings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Takes the running app's version once, when the view model is built.
        /// </summary>
        private string _appVersion = VersionTracking.CurrentVersion;

        public string AppVersion
        {
            get => _appVersion;
            set
            {
                if (string.Equals(_appVersion, value, StringComparison.Ordinal))
                    return;
                _appVersion = value;
                OnPropertyChanged();
            }
        }

        public async Task InitAsync()
        {
            await using var readContext = await _readContext.CreateDbContextAsync();
            // Only the first settings row is used, and Settings stays null when the table is
            // empty.
            Settings = await readContext.UserSettings.FirstOrDefaultAsync();
        }

        public async Task SubmitJobsAsync()
        {
            await using var readContext = await _readContext.CreateDbContextAsync();
            await using var writeContext = await _writeContext.CreateDbContextAsync();

            // A job is picked when it is Stopped or Paused, or when an earlier submission failed,
            // whatever its status.
            var jobsToSubmit = await readContext.Jobs
                .Where(i =>
                    i.Status == JobStatus.Stopped ||
                    i.Status == JobStatus.Paused ||
                    i.FailedToSubmit
                ).ToListAsync();

            var jobIds = jobsToSubmit.Select(i => i.UniqueId).ToList();

            // With no matching jobs, jobIds is empty and no materials are sent.
            var materialsToSubmit = await readContext.Materials
                .Where(i => jobIds.Any(id => id.Equals(i.JobId))).ToListAsync();

            var submissionEntry = new ClientSubmissionEntry
            {
                JobEntries = jobsToSubmit,
                MaterialEntries = materialsToSubmit
            };

            var response = await _apiJobSubmissionService.SubmitJobTransaction(submissionEntry);

            // The null-forgiving operator assumes the server always returns JobEntries; if it is
            // null, the Any call below throws.
            var updatedJobs = response.JobEntries!;

            // Only jobs the server echoes back with the same UniqueId and an EndTime are marked
            // submitted, with FailedToSubmit cleared. For example, if three jobs are sent and two
            // come back with end times, just those two are updated. The third stays unchanged and
            // is picked again on the next run.
            writeContext.UpdateRange(jobsToSubmit
                .Where(i => updatedJobs.Any(j => j.UniqueId?.Equals(i.UniqueId) == true && j.EndTime.HasValue))
                .Select(i => i.MarkSubmitted() with { FailedToSubmit = false }));
            await writeContext.SaveChangesAsync();
        }

        public async Task LogoutAsync()
        {
            try
            {
                await using var readContext = await _readContext.CreateDbContextAsync();
                await using var writeContext = await _writeContext.CreateDbContextAsync();

                // FirstAsync throws when no member is logged in, and the catch below turns that
                // into a silent no-op.
                var loggedInEmployee = await readContext.CrewMembers.FirstAsync(i => i.IsLoggedIn);
                // Logout returns the updated entity, so it is reassigned before being attached for
                // the update.
                loggedInEmployee = loggedInEmployee.Logout();
                writeContext.Update(loggedInEmployee);
                await writeContext.SaveChangesAsync();
            }
            catch (Exception)
            {
            }
        }

        public async Task UpdateIsDisplayingCrew()
        {
            await using var writeContext = await _writeContext.CreateDbContextAsync();
            // The server is updated first; if that call throws, the local row is not saved.
            await _apiUserSettingsService.UpdateSettings(Settings!);
            writeContext.Update(Settings!);
            await writeContext.SaveChangesAsync();
        }

        public async Task<bool> DownloadCrew()
        {
            await using var readContext = await _readContext.CreateDbContextAsync();
            await using var writeContext = await _writeContext.CreateDbContextAsync();

            var loggedInEmployee = await readContext.CrewMembers.FirstAsync(i => i.IsLoggedIn);
            var crew = await _apiEmployeeService.DownloadCrew(loggedInEmployee.Id);

            // A null or empty download returns false and leaves the local crew untouched.
            if (crew == null || !crew.Any())
                return false;

            var nonLoggedInEmployees = await readContext.CrewMembers.Where(i => i.IsLoggedIn == false).ToListAsync();

            // Every crew member except the logged-in one is replaced by the downloaded list, in a
            // single SaveChangesAsync.
            writeContext.RemoveRange(nonLoggedInEmployees);
            await writeContext.AddRangeAsync(crew);
            await writeContext.SaveChangesAsync();
            return true;
        }

        public async Task<bool> UploadCrew()
        {
            await using var readContext = await _readContext.CreateDbContextAsync();
            var crewMembers = await readContext.CrewMembers.ToListAsync();
            // First throws when no member is logged in.
            var loggedInEmployee = crewMembers.First(i => i.IsLoggedIn);
            var crew = crewMembers.Where(i => !i.IsLoggedIn).ToList();
            var uploadResponse = await _apiEmployeeService.UploadCrew(loggedInEmployee.Id, crew);

            // Success means the server returned as many members as were sent; a null response
            // compares unequal and gives false.
            return crew.Count == uploadResponse?.Count;
        }

        public void ClearCache()
        {
            try
            {
                // Any exception from clearing the cache is swallowed.
                _clearCacheServiceHandler.ClearCache();
            }
            catch (Exception)
            {
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
