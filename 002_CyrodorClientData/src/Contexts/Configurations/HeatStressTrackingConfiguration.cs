/*
 * Maps ClientHeatStressTracking onto HeatStressTracking in schema dbo: one row per reading with
 * employee, coordinates, heat index and date, all with explicit column names.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class HeatStressTrackingConfiguration : IEntityTypeConfiguration<ClientHeatStressTracking>
{
    public void Configure(EntityTypeBuilder<ClientHeatStressTracking> builder)
    {
        builder.ToTable("HeatStressTracking", "dbo");

        builder.HasKey(i => i.Id);
        // The key column is the only one whose name differs from its property: Id is stored as
        // HeatStressTrackingId.
        builder.Property(i => i.Id).HasColumnName("HeatStressTrackingId");
        builder.Property(i => i.EmployeeId).HasColumnName("EmployeeId");
        builder.Property(i => i.Latitude).HasColumnName("Latitude");
        builder.Property(i => i.Longitude).HasColumnName("Longitude");
        builder.Property(i => i.HeatIndex).HasColumnName("HeatIndex");
        builder.Property(i => i.Date).HasColumnName("Date");
    }
}
