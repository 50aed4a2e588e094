/*
 * Entity Framework Core context that defines the model migrations are generated from and also
 * applies them. Constructing it runs Database.Migrate, which creates the database if needed and
 * applies any pending migrations before the instance can be used. Its model is built from the same
 * twenty configurations as CyrodorWriteContext, in the same order.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts.Configurations;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts
{
    /// <summary>
    /// This DbContext is used to scalfald and migrate Database creation
    /// for the CYRODOR Client context
    /// </summary>
    public sealed class MigrationContext : DbContext
    {
        public MigrationContext(DbContextOptions<MigrationContext> options) : base(options)
        {
            // This runs synchronously inside the constructor, so every creation touches the
            // database, including creation by the design-time factory. Any migration failure
            // surfaces as an exception from the constructor.
            Database.Migrate();
        }
        /// <summary>
        /// Migrations are generated from this model. An entity configured in CyrodorWriteContext
        /// but not here never gets a table, so the two configuration lists should change together.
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
}
