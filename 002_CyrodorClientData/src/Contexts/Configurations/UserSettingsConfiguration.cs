using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class UserSettingsConfiguration : IEntityTypeConfiguration<ClientUserSettings>
{
    public void Configure(EntityTypeBuilder<ClientUserSettings> builder)
    {
        builder.ToTable("UserSettings");

        builder.HasKey(i => i.Id);
        builder.HasIndex(i => i.Id).IsUnique();

        builder.Property(i => i.Id);
        builder.Property(i => i.EmployeeId);
        builder.Property(i => i.CurrentLoginVersionCode);
        builder.Property(i => i.CurrentLoginVersionName);
        builder.Property(i => i.IsAllowingLocationTracking);
        builder.Property(i => i.DisplayAllCrew);
        builder.Property(i => i.LastJobEndTime);
    }
}
