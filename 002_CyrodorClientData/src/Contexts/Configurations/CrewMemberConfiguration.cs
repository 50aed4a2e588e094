/*
 * Maps ClientEmployee onto the CrewMember table, choosing which of its properties are stored as
 * columns and which stay in memory only.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class CrewMemberConfiguration : IEntityTypeConfiguration<ClientEmployee>
{
    public void Configure(EntityTypeBuilder<ClientEmployee> builder)
    {
        builder.ToTable("CrewMember");

        builder.HasKey(i => i.Id);
        // Id is already unique as the primary key, and this adds a unique index over the same
        // column.
        builder.HasIndex(i => i.Id).IsUnique();

        builder.Property(i => i.Id);
        builder.Property(i => i.JobState);
        builder.Property(i => i.IsLoggedIn);
        builder.Property(i => i.LoggedOutTime);
        builder.Property(i => i.Name);
        builder.Property(i => i.CellPhone);
        builder.Property(i => i.LocationId);
        builder.Property(i => i.LastHeatStressAcknowledgement);
        builder.Property(i => i.LastLunchQuestionAffirmative);
        builder.Property(i => i.LastLunchTimeDeduction);

        // Ignored properties get no column. Their values are dropped on save and come back as type
        // defaults whenever a row is loaded.
        builder.Ignore(i => i.CellAllowAny);
        builder.Ignore(i => i.VerificationState);
        builder.Ignore(i => i.IsSelected);
        builder.Ignore(i => i.ShouldBeEnabled);
        builder.Ignore(i => i.AvailableLocations);
    }
}
