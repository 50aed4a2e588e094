// Stand-in for the product's back end and the NOAA-style weather service: what they hold, kept in
// memory and loaded from seed.json. Seeded dates are day offsets from today, so they stay current.
using System.Text.Json;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;

namespace Cyrodor.Stubs.Server;

public record SeedLocation
{
    public int Id { get; init; }
    public string Name { get; init; }
    public CyrodorGeneralConfiguration GeneralConfiguration { get; init; }
    public LocationValues Values { get; init; }
    public List<string> JobTypes { get; init; } = new();
    public List<string> SnowJobTypes { get; init; } = new();
    /// <summary>
    /// Top-level questions with their follow-ups nested.
    /// </summary>
    public List<CyrodorJobQuestion> JobQuestions { get; init; } = new();
    public List<ClientPushNotification> PushNotifications { get; init; } = new();
}

public record SeedEmployee : Employee
{
    public List<int> SecurityLocationIds { get; init; } = new();
    public List<int> Crew { get; init; } = new();
}

public record SeedWorkOrder : DispatchWorkOrderData
{
    public int DayOffset { get; init; }
}

public record SeedAcknowledgement : HeatStressAcknowledgementItem
{
    public int DayOffset { get; init; }
}

public record SeedHeatStressTracking : HeatStressTracking
{
    public int DayOffset { get; init; }
}

/// <summary>
/// A forecast office's grid: a box of cells of CellDegrees, with its heat index in degrees C for
/// each hour of the day (0 to 23).
/// </summary>
public record WeatherGrid
{
    public string GridId { get; init; }
    public double South { get; init; }
    public double West { get; init; }
    public double North { get; init; }
    public double East { get; init; }
    public double CellDegrees { get; init; }
    public List<double?> HeatIndex { get; init; } = new();

    public bool Contains(double latitude, double longitude) =>
        latitude >= South && latitude < North && longitude >= West && longitude < East;

    public int X(double longitude) => (int)Math.Floor((longitude - West) / CellDegrees);

    public int Y(double latitude) => (int)Math.Floor((latitude - South) / CellDegrees);
}

public record Seed
{
    public decimal HeatIndexThreshold { get; init; }
    public SnowMonthDto SnowMonths { get; init; }
    public List<SystemConfig> ForegroundServiceConfigs { get; init; } = new();
    public VersionInfo Version { get; init; }
    public List<SeedLocation> Locations { get; init; } = new();
    public List<SeedEmployee> Employees { get; init; } = new();
    public List<SeedWorkOrder> WorkOrders { get; init; } = new();
    public List<UserSettings> Settings { get; init; } = new();
    public List<SeedAcknowledgement> HeatStressAcknowledgements { get; init; } = new();
    public List<SeedHeatStressTracking> HeatStressTracking { get; init; } = new();
    public List<WeatherGrid> WeatherGrids { get; init; } = new();
}

/// <summary>
/// The server's state. Requests are served one at a time (Gate); Reset puts it back to the seed.
/// </summary>
public class ServerState
{
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip };
    readonly string seedFile;

    public SemaphoreSlim Gate { get; } = new(1, 1);
    public Seed Seed { get; private set; }
    public Dictionary<int, List<int>> Crews { get; private set; }
    public List<DispatchWorkOrderData> WorkOrders { get; private set; }
    public List<JobEntry> Jobs { get; private set; }
    public List<MaterialEntry> Materials { get; private set; }
    public List<CyrodorJobAnswer> JobAnswers { get; private set; }
    public List<UserSettings> Settings { get; private set; }
    public List<HeatStressAcknowledgementItem> HeatStressAcknowledgements { get; private set; }
    public List<HeatStressTracking> HeatStressTracking { get; private set; }
    public List<LocationTracking> LocationTracking { get; private set; }
    /// <summary>
    /// For each row id the last upload reported as a duplicate, the row already held.
    /// </summary>
    public Dictionary<int, LocationTracking> Duplicates { get; private set; }

    public ServerState(string seedFile)
    {
        this.seedFile = seedFile;
        Load();
    }

    public void Reset()
    {
        Gate.Wait();
        try { Load(); } finally { Gate.Release(); }
    }

    void Load()
    {
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), Json);
        var today = DateTime.Today;
        Seed = seed;
        Crews = seed.Employees.ToDictionary(i => i.Id, i => i.Crew.ToList());
        WorkOrders = seed.WorkOrders.Select(i => (DispatchWorkOrderData)(i with { WorkOrderDate = today.AddDays(i.DayOffset) })).ToList();
        Jobs = new();
        Materials = new();
        JobAnswers = new();
        Settings = seed.Settings.ToList();
        HeatStressAcknowledgements = seed.HeatStressAcknowledgements
            .Select(i => (HeatStressAcknowledgementItem)(i with { AcknowledgementDateTime = today.AddDays(i.DayOffset) })).ToList();
        HeatStressTracking = seed.HeatStressTracking
            .Select(i => (HeatStressTracking)(i with { Date = today.AddDays(i.DayOffset) })).ToList();
        LocationTracking = new();
        Duplicates = new();
    }

    public SeedEmployee Employee(int id) => Seed.Employees.FirstOrDefault(i => i.Id == id);

    public SeedLocation Location(int id) => Seed.Locations.FirstOrDefault(i => i.Id == id);
}
