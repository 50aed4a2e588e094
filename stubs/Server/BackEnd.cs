// Stand-in for the product's back end: one endpoint per method of the app's API layer
// (Cyrodor.Client.Data.ApiServices), each doing on ServerState the work the app's callers expect.
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using Microsoft.AspNetCore.Mvc;

namespace Cyrodor.Stubs.Server;

public static class BackEnd
{
    public static void MapBackEnd(this WebApplication app)
    {
        var api = app.MapGroup("/api");

        // Employees: a phone login compares the line number with the employee's cell phone; a
        // tablet has no line number, so its login stays undetermined.
        api.MapGet("/employees/{id}/verify", (int id, ServerState s, string phoneNumber = "") =>
            s.Employee(id) is { } e
                ? Results.Ok(View(s, e, true, PhoneMatches(e, phoneNumber) ? EmployeeVerificationState.Verified : EmployeeVerificationState.Mismatch))
                : Results.NotFound());
        api.MapGet("/employees/{id}/verify-tablet", (int id, ServerState s) =>
            s.Employee(id) is { } e ? Results.Ok(View(s, e, true, EmployeeVerificationState.Undetermined)) : Results.NotFound());
        api.MapGet("/employees/{id}", (int id, bool includeLocations, ServerState s) =>
            s.Employee(id) is { } e ? Results.Ok(View(s, e, includeLocations, EmployeeVerificationState.Undetermined)) : Results.NotFound());
        api.MapGet("/employees/{id}/crew", (int id, ServerState s) =>
            s.Employee(id) is null ? Results.NotFound() : Results.Ok(Crew(s, id)));
        api.MapPut("/employees/{id}/crew", (int id, List<ClientEmployee> crew, ServerState s) =>
        {
            if (s.Employee(id) is null) return Results.NotFound();
            s.Crews[id] = crew.Select(i => i.Id).ToList();
            return Results.Ok(Crew(s, id));
        });

        // Jobs: stored by UniqueId, materials by JobId; the answer is what was stored.
        api.MapPost("/jobs/transactions", (SubmissionEntry entry, ServerState s) =>
        {
            foreach (var job in entry.JobEntries)
            {
                s.Jobs.RemoveAll(i => i.UniqueId == job.UniqueId);
                s.Jobs.Add(job);
            }
            foreach (var material in entry.MaterialEntries)
            {
                s.Materials.RemoveAll(i => i.JobId == material.JobId);
                s.Materials.Add(material);
            }
            return new SubmissionEntry
            {
                JobEntries = entry.JobEntries.Select(job => s.Jobs.Last(i => i.UniqueId == job.UniqueId)).ToList(),
                MaterialEntries = entry.MaterialEntries.Select(material => s.Materials.Last(i => i.JobId == material.JobId)).ToList()
            };
        });
        api.MapPost("/dispatch/work-orders/query", (DispatchWorkOrderRequest request, ServerState s) =>
        {
            // An empty status list (the app's refresh sends the statuses it stores, and it stores none) filters no status.
            var statusIds = request.StatusItems.Select(i => i.Id).ToList();
            return s.WorkOrders.Where(i => request.LocationIds.Contains(i.LocationId) && (statusIds.Count == 0 || statusIds.Contains((int)i.Status))
                && (request.StartDate is null || i.WorkOrderDate >= request.StartDate)
                && (request.EndDate is null || i.WorkOrderDate <= request.EndDate)
                && TextMatches(i.Customer, request.Customer) && TextMatches(i.Service, request.Service)
                && TextMatches(i.CrewForeman, request.CrewForeman)).ToList();
        });
        api.MapPost("/jobs/info", ([FromBody] List<int> workOrderIds, ServerState s) =>
            s.WorkOrders.Where(i => workOrderIds.Contains(i.WorkOrderId))
                .Select(i => new JobEntryInfo { WorkOrderId = i.WorkOrderId, Customer = i.Customer, Service = i.Service }).ToList());
        api.MapPut("/jobs/work-orders/{oldWorkOrderId}", (int oldWorkOrderId, int newWorkOrderId, int employeeId, ServerState s) =>
        {
            for (var i = 0; i < s.Jobs.Count; i++)
                if (s.Jobs[i].EmployeeId == employeeId && s.Jobs[i].WorkOrderId == oldWorkOrderId)
                    s.Jobs[i] = s.Jobs[i] with { WorkOrderId = newWorkOrderId };
            return Results.NoContent();
        });

        // Configuration, global and per location.
        api.MapGet("/system-config/foreground-service", (ServerState s) => s.Seed.ForegroundServiceConfigs);
        api.MapGet("/system-config/snow-months", (ServerState s) => s.Seed.SnowMonths);
        api.MapGet("/system-config/heat-index-threshold", (ServerState s) => s.Seed.HeatIndexThreshold);
        api.MapGet("/version", (ServerState s) => s.Seed.Version);
        api.MapGet("/locations/{id}/general-config", (int id, ServerState s) => FromLocation(s, id, i => i.GeneralConfiguration));
        api.MapGet("/locations/{id}/job-questions", (int id, ServerState s) => FromLocation(s, id, i => i.JobQuestions));
        api.MapGet("/locations/{id}/values", (int id, ServerState s) => FromLocation(s, id, i => i.Values));
        api.MapGet("/locations/{id}/push-notifications", (int id, ServerState s) => FromLocation(s, id, i => i.PushNotifications));
        api.MapGet("/locations/{id}/job-types", (int id, bool isSnowSeason, ServerState s) =>
            FromLocation(s, id, i => isSnowSeason ? i.JobTypes.Concat(i.SnowJobTypes).ToList() : i.JobTypes));

        api.MapPost("/job-answers", (List<CyrodorJobAnswer> answers, ServerState s) =>
        {
            s.JobAnswers.AddRange(answers);
            return Results.NoContent();
        });

        // Settings, one row per employee.
        api.MapGet("/employees/{id}/settings", (int id, ServerState s) =>
            s.Settings.FirstOrDefault(i => i.EmployeeId == id) is { } settings ? Results.Ok(settings) : Results.NotFound());
        api.MapPut("/employees/{id}/settings", (int id, UserSettings settings, ServerState s) =>
        {
            var existing = s.Settings.FirstOrDefault(i => i.EmployeeId == id);
            var stored = settings with { Id = existing?.Id ?? s.Settings.Select(i => i.Id).DefaultIfEmpty().Max() + 1, EmployeeId = id };
            s.Settings.Remove(existing);
            s.Settings.Add(stored);
            return Results.Ok(stored);
        });

        // Heat stress.
        api.MapPost("/heat-stress/checks", ([FromBody] List<int> employeeIds, ServerState s) =>
            employeeIds.Select(id => new EmployeeHeatStressCheck
            {
                EmployeeId = id,
                EmployeeName = s.Employee(id)?.Name ?? string.Empty,
                Results = Enumerable.Range(0, 7).Select(daysAgo => HeatStressDay(s, id, DateTime.Today.AddDays(-daysAgo))).ToList()
            }).ToList());
        api.MapPost("/heat-stress/acknowledgements", (List<HeatStressAcknowledgementItem> items, ServerState s) =>
        {
            var nextId = s.HeatStressAcknowledgements.Select(i => i.Id).DefaultIfEmpty().Max() + 1;
            s.HeatStressAcknowledgements.AddRange(items.Select((item, index) => item with { Id = nextId + index }));
            return Results.NoContent();
        });
        api.MapPost("/heat-stress/tracking", (List<HeatStressTracking> items, ServerState s) =>
        {
            var nextId = s.HeatStressTracking.Select(i => i.Id).DefaultIfEmpty().Max() + 1;
            s.HeatStressTracking.AddRange(items.Select((item, index) => item with { Id = nextId + index }));
            return Results.NoContent();
        });

        // Location tracking: one position per employee and time stamp. A batch holding a position
        // already stored is answered 409, and the held row is kept for the duplicate lookup.
        api.MapPost("/location-tracking", (List<LocationTracking> rows, ServerState s) =>
        {
            var duplicates = 0;
            foreach (var row in rows)
            {
                var held = s.LocationTracking.FirstOrDefault(i => i.EmployeeId == row.EmployeeId && i.DateStamp == row.DateStamp);
                if (held is null)
                    s.LocationTracking.Add(row);
                else
                {
                    s.Duplicates[row.Id] = held;
                    duplicates++;
                }
            }
            return duplicates == 0 ? Results.NoContent() : Results.Conflict();
        });
        api.MapGet("/location-tracking/{id}/duplicate", (int id, ServerState s) =>
            s.Duplicates.TryGetValue(id, out var held)
                ? Results.Ok(new DuplicateLocationTrackingEntry { EmpId = held.EmployeeId, Timestamp = held.DateStamp, Latitude = held.Latitude, Longitude = held.Longitude })
                : Results.NotFound());
    }

    static ClientEmployee View(ServerState s, SeedEmployee e, bool withLocations, EmployeeVerificationState state) => new()
    {
        Id = e.Id,
        Name = e.Name,
        LocationId = e.LocationId,
        CellPhone = e.CellPhone,
        CellAllowAny = e.CellAllowAny,
        AvailableLocations = withLocations
            ? e.SecurityLocationIds.Select(id => new SecurityLocation { Id = id, Name = s.Location(id)?.Name, EmployeeId = e.Id, IsSelected = id == e.LocationId }).ToList()
            : new(),
        VerificationState = state,
        LastHeatStressAcknowledgement = s.HeatStressAcknowledgements.Where(i => i.EmployeeId == e.Id && IsComplete(i))
            .Max(i => (DateTime?)i.AcknowledgementDateTime)
    };

    /// <summary>
    /// The leader's crew as stored, without the leader, each member once.
    /// </summary>
    static List<ClientEmployee> Crew(ServerState s, int leaderId) =>
        s.Crews.GetValueOrDefault(leaderId, new()).Where(i => i != leaderId).Distinct()
            .Select(s.Employee).Where(i => i is not null)
            .Select(i => View(s, i, false, EmployeeVerificationState.Undetermined)).ToList();

    /// <summary>
    /// The line number may carry a country code, so the last ten digits are compared.
    /// </summary>
    static bool PhoneMatches(Employee e, string phoneNumber)
    {
        if (e.CellAllowAny == true) return true;
        static string Last10(string text)
        {
            var digits = new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
            return digits.Length > 10 ? digits[^10..] : digits;
        }
        return Last10(e.CellPhone).Length > 0 && Last10(e.CellPhone) == Last10(phoneNumber);
    }

    static bool TextMatches(string value, string filter) =>
        string.IsNullOrWhiteSpace(filter) || value?.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase) == true;

    static IResult FromLocation<T>(ServerState s, int id, Func<SeedLocation, T> read) =>
        s.Location(id) is { } location && read(location) is { } value ? Results.Ok(value) : Results.NotFound();

    static bool IsComplete(HeatStressAcknowledgementItem item) => item.SignatureData?.Length > 0 && item.PhotoData?.Length > 0;

    /// <summary>
    /// A day with an acknowledgement needs nothing more once it is complete, else it is an
    /// incomplete entry. Without one, the day's tracked heat index decides: none tracked is no
    /// data, only zeros is no information, at or above the threshold is not acknowledged.
    /// </summary>
    static EmployeeHeatStressResults HeatStressDay(ServerState s, int employeeId, DateTime day)
    {
        var acknowledgement = s.HeatStressAcknowledgements.LastOrDefault(i => i.EmployeeId == employeeId && i.AcknowledgementDateTime.Date == day);
        var readings = s.HeatStressTracking.Where(i => i.EmployeeId == employeeId && i.Date.Date == day).Select(i => i.HeatIndex).ToList();
        decimal? heatIndex = readings.Count == 0 || readings.Max() == 0 ? null : readings.Max();
        var status = acknowledgement is not null ? IsComplete(acknowledgement) ? HeatStressStatus.NotNeeded : HeatStressStatus.IncompleteEntry
            : readings.Count == 0 ? HeatStressStatus.NoData
            : heatIndex is null ? HeatStressStatus.NoInformation
            : heatIndex >= s.Seed.HeatIndexThreshold ? HeatStressStatus.NotAcknowledged
            : HeatStressStatus.NotNeeded;
        return new EmployeeHeatStressResults
        {
            EmployeeId = employeeId,
            EmployeeName = s.Employee(employeeId)?.Name ?? string.Empty,
            Date = day,
            Status = status,
            HeatIndex = heatIndex
        };
    }
}
