using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class VersionConfiguration : IEntityTypeConfiguration<ClientVersionInfo>
{
    public void Configure(EntityTypeBuilder<ClientVersionInfo> builder)
    {
        builder.ToTable("VersionInfo");

        builder.HasKey(i => i.VersionCode);

        builder.Property(i => i.VersionCode);
        builder.Property(i => i.VersionName);
    }
}
