/*
 * Defines the EF Core context through which the client's local entities are queried and saved. It
 * holds one DbSet per entity, and OnModelCreating supplies each entity's table shape by applying a
 * matching configuration class. Creating a context also triggers EnsureCreated, so a missing
 * database is built straight from that model before the first query runs.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts.Configurations;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts;

public sealed class CyrodorReadContext : ReadContext<CyrodorReadContext>
{
    public CyrodorReadContext(DbContextOptions<CyrodorReadContext> options) : base(options, false)
    {
        // EnsureCreated builds the schema only when the database does not exist yet, and it
        // applies no migrations. A column added to a configuration later therefore never reaches
        // an existing database. This check runs synchronously every time a context is constructed.
        Database.EnsureCreated();
    }

    /// <summary>
    /// EF Core assigns DbSet properties while the context is being constructed; the null!
    /// initializers only silence nullable warnings until then.
    /// </summary>
    public DbSet<ClientJobEntry> Jobs { get; init; } = null!;

    public DbSet<JobTypeDto> JobTypes { get; init; }

    public DbSet<ClientEmployee> CrewMembers { get; init; } = null!;

    public DbSet<CyrodorJobAnswer> CyrodorJobAnswers { get; init; } = null!;

    public DbSet<CyrodorJobQuestion> CyrodorJobQuestions { get; init; } = null!;

    public DbSet<ClientMaterialEntry> Materials { get; init; } = null!;

    public DbSet<ClientSystemConfig> SystemConfig { get; init; } = null!;

    public DbSet<WorkOrderStatusItem> StatusItems { get; init; } = null!;

    public DbSet<DispatchFilter> DispatchFilters { get; init; }

    public DbSet<SecurityLocation> SecurityLocations { get; init; } = null!;

    public DbSet<CyrodorGeneralConfiguration> GeneralConfigs { get; init; } = null!;

    public DbSet<ClientLocationTracking> LocationTrackingData { get; init; } = null!;

    public DbSet<ClientUserSettings> UserSettings { get; init; } = null!;

    public DbSet<ClientVersionInfo> VersionInfo { get; init; } = null!;

    public DbSet<ClientPushNotification> PushNotifications { get; init; } = null!;

    public DbSet<HeatIndex> HeatIndexData { get; init; } = null!;

    public DbSet<HeatStressAcknowledgementItem> HeatStressAcknowledgements { get; init; } = null!;

    public DbSet<DispatchWorkOrderData> DispatchWorkOrders { get; init; } = null!;

    public DbSet<QueuedWorkOrder> QueuedWorkOrders { get; init; } = null!;

    public DbSet<ClientHeatStressTracking> HeatStressTracking { get; init; } = null!;


    /// <summary>
    /// EF Core builds the model once per context type and caches it, so this runs on first use, not
    /// for every instance. Each call registers one entity's table, key, column names, conversions
    /// and ignored members.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfiguration(new JobTypeConfiguration());
        modelBuilder.ApplyConfiguration(new UserSettingsConfiguration());
        modelBuilder.ApplyConfiguration(new DispatchFilterConfiguration());
        modelBuilder.ApplyConfiguration(new CrewMemberConfiguration());
        modelBuilder.ApplyConfiguration(new JobEntryConfiguration());
        modelBuilder.ApplyConfiguration(new LocationTrackingConfiguration());
        modelBuilder.ApplyConfiguration(new SystemConfigConfiguration());
        modelBuilder.ApplyConfiguration(new CyrodorJobQuestionConfiguration());
        modelBuilder.ApplyConfiguration(new CyrodorJobAnswerConfiguration());
        modelBuilder.ApplyConfiguration(new MaterialEntryConfiguration());
        modelBuilder.ApplyConfiguration(new CyrodorGeneralInfoConfiguration());
        modelBuilder.ApplyConfiguration(new SecurityLocationConfiguration());
        modelBuilder.ApplyConfiguration(new WorkOrderStatusItemConfiguration());
        modelBuilder.ApplyConfiguration(new VersionConfiguration());
        modelBuilder.ApplyConfiguration(new CyrodorPushNotificationConfiguration());
        modelBuilder.ApplyConfiguration(new HeatIndexConfiguration());
        modelBuilder.ApplyConfiguration(new HeatStressAcknowledgementConfiguration());
        modelBuilder.ApplyConfiguration(new DispatchWorkOrderConfiguration());
        modelBuilder.ApplyConfiguration(new QueuedWorkOrderConfiguration());
        modelBuilder.ApplyConfiguration(new HeatStressTrackingConfiguration());
    }
}
