/*
 * Maps the ClientJobEntry entity onto the tblJobEntry table for Entity Framework Core, which calls
 * Configure while building a context's model. Most columns take the mapping EF Core infers from
 * each property's type. The four coordinates are stored as fixed-precision decimals, and the job
 * type is stored as an integer.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class JobEntryConfiguration : IEntityTypeConfiguration<ClientJobEntry>
    {
        public void Configure(EntityTypeBuilder<ClientJobEntry> builder)
        {
            builder.ToTable("tblJobEntry");
            builder.HasKey(i => i.Id);
            // Adds a unique index on Id alongside the primary key on that same column.
            builder.HasIndex(i => i.Id).IsUnique(true);
            builder.Property(i => i.UniqueId);
            builder.Property(i => i.WorkOrderId);
            builder.Property(i => i.StartTime);
            builder.Property(i => i.EndTime);
            builder.Property(i => i.PhoneNumber);
            builder.Property(i => i.OSVersion);
            builder.Property(i => i.AppVersion);
            // Each coordinate is cast from double to decimal when saved and back when read, and
            // null stays null. Precision 15 with scale 8 leaves seven digits before the point, so
            // -122.41941550 fits; digits past the eighth decimal place cannot be held.
            builder.Property(i => i.StartLatitude)
                .HasPrecision(15, 8)
                .HasConversion(new CastingConverter<double?, decimal?>());
            builder.Property(i => i.StartLongitude)
                .HasPrecision(15, 8)
                .HasConversion(new CastingConverter<double?, decimal?>());
            builder.Property(i => i.EndLatitude)
                .HasPrecision(15, 8)
                .HasConversion(new CastingConverter<double?, decimal?>());
            
            builder.Property(i => i.EndLongitude)
                .HasPrecision(15, 8)
                .HasConversion(new CastingConverter<double?, decimal?>());
            builder.Property(i => i.CreateDate);
            builder.Property(i => i.IsComplete);
            builder.Property(i => i.ExportDate);
            builder.Property(i => i.Comment);
            builder.Property(i => i.IsCustomer);
            // The enum's integer value is saved, so renumbering JobType members changes what
            // existing rows mean. An unknown number reads back as an undefined JobType instead of
            // failing.
            builder.Property(i => i.Type).HasConversion(i => (int)i, i => (JobType)i);
            builder.Property(i => i.LoggedInUserId);
            
            builder.Property(i => i.TruckNumber);
            builder.Property(i => i.EmployeeId);
            builder.Property(i => i.Customer);
            builder.Property(i => i.Service);
            builder.Property(i => i.InitialStartTime);
        }
    }
}
