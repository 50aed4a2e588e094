/*
 * Maps ClientLocationTracking rows to tblLocationTrack. They are keyed by Id, with an extra unique
 * index on that column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class LocationTrackingConfiguration : IEntityTypeConfiguration<ClientLocationTracking>
    {
        public void Configure(EntityTypeBuilder<ClientLocationTracking> builder)
        {
            builder.ToTable("tblLocationTrack");
            builder.HasKey(i=>i.Id);
            builder.HasIndex(i=>i.Id).IsUnique(true);
            builder.Property(i=>i.EmployeeId);
            builder.Property(i=>i.DateStamp);
            builder.Property(i=>i.StartTime);
            builder.Property(i=>i.EndTime);
            // Unlike the job entry coordinates, latitude and longitude get no precision or
            // converter here, so the provider's default mapping for their property types applies.
            builder.Property(i=>i.Latitude);
            builder.Property(i=>i.Longitude);
            builder.Property(i=>i.WorkOrderId);
        }
    }
}
