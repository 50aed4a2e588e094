/*
 * Tracks one employee's time entry on a work order through start, pause, resume, stop and submit,
 * and raises PropertyChanged so bound views see each change. The static factories build one entry
 * per crew member. The transition methods return copies made with `with` and leave the current
 * entry as it is, so callers must keep the returned value. Pausing records the pause time and
 * location; resuming closes the old entry as Submitted and opens a new Active one.
 */
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Extensions;
using Cyrodor.Domain.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Data.Models;

public record ClientJobEntry : JobEntry, INotifyPropertyChanged
{
    DateTime? _pauseTime;
    readonly double? _pauseLatitude;
    readonly double? _pauseLongitude;
    JobStatus _status;
    bool _containsMaterial;
    bool _failedToSubmit;

    public event PropertyChangedEventHandler PropertyChanged;

    public DateTime? PauseTime
    {
        get => _pauseTime;
        set
        {
            if (_pauseTime == value) return;
            _pauseTime = value;
            OnPropertyChanged();
        }
    }

    public double? PauseLatitude { get => _pauseLatitude; init
        {
            if (_pauseLatitude == value) return;
            _pauseLatitude = value;
            OnPropertyChanged();
        } }

    public double? PauseLongitude { get => _pauseLongitude; init
        {
            if (_pauseLongitude == value) return;
            _pauseLongitude = value;
            OnPropertyChanged();
        }
    }

    public JobStatus Status
    {
        get => _status;
        set
        {
            if (_status == value) return;
            _status = value;
            // CanResume and CanPause are derived from Status, so their notifications are raised
            // here; otherwise bound pause/resume controls would keep stale state.
            OnPropertyChanged(nameof(CanResume));
            OnPropertyChanged(nameof(CanPause));
            OnPropertyChanged();
        }
    }

    public bool CanResume => Status == JobStatus.Paused;

    public bool CanPause => Status != JobStatus.Paused;

    /// <summary>
    /// Material can be added to any job type except Traveling and Driving.
    /// </summary>
    public bool CanAddMaterial => Type is not (JobType.Traveling or JobType.Driving);

    public bool ContainsMaterial
    {
        get => _containsMaterial;
        set
        {
            if (_containsMaterial == value)
                return;

            _containsMaterial = value;
            OnPropertyChanged();
        }
    }

    public bool FailedToSubmit
    {
        get => _failedToSubmit;
        set
        {
            if (_failedToSubmit == value)
                return;

            _failedToSubmit = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Builds one Active entry per crew member, each with its own 32-hex-digit UniqueId. An empty
    /// crew yields an empty list, and a null location leaves the start coordinates null. Only
    /// Service jobs get ShouldHaveMaterial.
    /// </summary>
    public static List<ClientJobEntry> StartJob(int workOrderId, JobType jobType, List<ClientEmployee> crew, string phone, string osVersion, LocationData location, int? loggedInUserId, string version) => crew.Select(crewMember => new ClientJobEntry
    {
        Id = 0,
        UniqueId = Guid.NewGuid().ToString("N"),
        WorkOrderId = workOrderId,
        EmployeeId = crewMember.Id,
        StartTime = DateTime.Now,
        EndTime = null,
        PhoneNumber = phone,
        OSVersion = osVersion,
        AppVersion = version,
        StartLatitude = location?.Latitude,
        StartLongitude = location?.Longitude,
        EndLatitude = null,
        EndLongitude = null,
        CreateDate = DateTime.Now,
        IsComplete = false,
        ExportDate = null,
        Comment = null,
        IsCustomer = false,
        Type = jobType,
        Status = JobStatus.Active,
        Customer = null,
        Service = null,
        LoggedInUserId = loggedInUserId,
        ShouldHaveMaterial = jobType is JobType.Service
    }).ToList();

    /// <summary>
    /// Entries for extra crew copy the work order, device info, type, status, comment and
    /// completion/export state from job. Start time, location and logged-in user are new.
    /// </summary>
    public static List<ClientJobEntry> AddCrewMember(ClientJobEntry job, List<ClientEmployee> crew, LocationData location, int? loggedInUserId) => crew.Select(crewMember => new ClientJobEntry
    {
        Id = 0,
        UniqueId = Guid.NewGuid().ToString("N"),
        WorkOrderId = job.WorkOrderId,
        EmployeeId = crewMember.Id,
        StartTime = DateTime.Now,
        EndTime = null,
        PhoneNumber = job.PhoneNumber,
        OSVersion = job.OSVersion,
        AppVersion = job.AppVersion,
        StartLatitude = location?.Latitude,
        StartLongitude = location?.Longitude,
        EndLatitude = null,
        EndLongitude = null,
        CreateDate = DateTime.Now,
        IsComplete = job.IsComplete,
        ExportDate = job.ExportDate,
        Comment = job.Comment,
        IsCustomer = job.IsCustomer,
        Type = job.Type,
        Status = job.Status,
        Customer = null,
        Service = null,
        LoggedInUserId = loggedInUserId,
        ShouldHaveMaterial = job.Type is JobType.Service
    }).ToList();

    public ClientJobEntry MarkFailedToSubmit() => this with { FailedToSubmit = true };

    /// <summary>
    /// GetEndTime reads the current entry, not the copy, so a paused entry ends at its pause time
    /// rather than now.
    /// </summary>
    public ClientJobEntry StopJob(bool markComplete = false) => this with { EndTime = GetEndTime(), Status = JobStatus.Stopped, IsComplete = markComplete, PauseTime = null };

    /// <summary>
    /// The { } arm matches every remaining status, so the entry ends now unless FailedToSubmit is
    /// set, in which case EndTime is kept. Example: paused at 10:15 and stopped at 11:00 gives an
    /// end of 10:15.
    /// </summary>
    private DateTime? GetEndTime() => Status switch
    {
        JobStatus.Paused when PauseTime is not null => PauseTime,
        { } when !FailedToSubmit => DateTimeOffset.Now.DateTime,
        _ => EndTime
    };

    /// <summary>
    /// Leaves EndTime unset; StopJob or ResumeJob later derives it from PauseTime.
    /// </summary>
    public ClientJobEntry PauseJob(LocationData locationData) => this with { PauseTime = DateTime.Now, Status = JobStatus.Paused, EndLatitude = locationData?.Latitude, EndLongitude = locationData?.Longitude };

    /// <summary>
    /// The original is closed as Submitted, ending at PauseTime or now, and a copy with Id 0 and a
    /// fresh UniqueId starts Active. Example: paused at 10:15 and resumed at 10:40 gives one entry
    /// ending 10:15 and a new one starting 10:40.
    /// </summary>
    public (ClientJobEntry OriginalJob, ClientJobEntry NewJob) ResumeJob(LocationData locationData)
    {
        var newJob = this with
        {
            Id = 0,
            UniqueId = Guid.NewGuid().ToString(),
            PauseTime = null,
            StartTime = DateTime.Now,
            CreateDate = DateTime.Now,
            EndTime = null,
            Status = JobStatus.Active,
            StartLatitude = locationData?.Latitude,
            StartLongitude = locationData?.Longitude,
            EndLatitude = null,
            EndLongitude = null,
        };

        var originalJob = this with
        {
            EndTime = PauseTime ?? DateTime.Now,
            Status = JobStatus.Submitted,
        };

        return (originalJob, newJob);
    }

    public ClientJobEntry MarkSubmitted() => this with { Status = JobStatus.Submitted };

    public ClientJobEntry AddComment(string comment) => this with { Comment = comment };

    public ClientJobEntry UpdateWorkOrderId(int newWorkOrderId) => this with { WorkOrderId = newWorkOrderId };

    private void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// DateStamp parses as isStart ? StartTime : (EndTime ?? now), so a non-start stamp on an open
    /// job uses the current time.
    /// </summary>
    public ClientLocationTracking CreateLocationTrackingEntry(double? latitude, double? longitude, bool isStart = false)
    {
        return new ClientLocationTracking
        {
            EmployeeId = EmployeeId,
            Latitude = latitude,
            Longitude = longitude,
            DateStamp = isStart ? StartTime : EndTime ?? DateTime.Now,
            StartTime = StartTime,
            EndTime = EndTime,
            WorkOrderId = WorkOrderId
        };
    }

    /// <summary>
    /// Returns false without a lunch time. Otherwise it builds today's lunch moment from the hours
    /// and minutes and checks the start and end (now if the job is open) against it with the
    /// IsBefore and IsAfter extensions.
    /// </summary>
    public bool IsLunchEligible(TimeSpan? lunchTime)
    {
        if (lunchTime is null) return false;

        var lunchBreak = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, lunchTime!.Value.Hours, lunchTime.Value.Minutes, 0);
        var endTime = EndTime ?? DateTime.Now;

        return StartTime.IsBefore(TimeEnum.Minutes, 30, lunchBreak) && endTime.IsAfter(TimeEnum.Hours, 1, lunchBreak);
    }

    /// <summary>
    /// Does not check IsLunchEligible itself. Example: 08:00–16:00 with lunch at 12:00 gives
    /// 08:00–12:00, which keeps the Id, and 12:30–16:00, which gets Id 0 and a new UniqueId.
    /// </summary>
    public List<ClientJobEntry> SplitJobForLunch(TimeSpan lunchTime)
    {
        var lunchBreak = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, lunchTime.Hours, lunchTime.Minutes, 0);
        var endTime = EndTime ?? DateTime.Now;
        var firstPart = this with { EndTime = lunchBreak };
        var secondPart = this with
        {
            Id = 0,
            UniqueId = Guid.NewGuid().ToString("N"),
            StartTime = lunchBreak.AddMinutes(30),
            EndTime = endTime,
        };

        return new List<ClientJobEntry> { firstPart, secondPart };
    }
}
