/*
 * Maps HeatIndex readings onto the HeatIndex table, storing each value with its creation date
 * under a unique Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Dtos;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class HeatIndexConfiguration : IEntityTypeConfiguration<HeatIndex>
{
    public void Configure(EntityTypeBuilder<HeatIndex> builder)
    {
        builder.ToTable("HeatIndex");

        builder.HasKey(i => i.Id);
        builder.HasIndex(i => i.Id).IsUnique();

        builder.Property(i => i.Id);
        builder.Property(i => i.HeatIndexValue);
        builder.Property(i => i.CreatedDate);
    }
}
