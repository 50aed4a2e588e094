using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class SystemConfigConfiguration : IEntityTypeConfiguration<ClientSystemConfig>
{
    public void Configure(EntityTypeBuilder<ClientSystemConfig> builder)
    {
        builder.ToTable("SystemConfig");

        builder.HasKey(i => i.Id);
        builder.HasIndex(i => i.Id).IsUnique();

        builder.Property(i => i.Id);
        builder.Property(i => i.Name);
        builder.Property(i => i.Value);
        builder.Property(i => i.ValueType);
    }
}
