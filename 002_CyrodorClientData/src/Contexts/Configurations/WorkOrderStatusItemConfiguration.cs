using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class WorkOrderStatusItemConfiguration : IEntityTypeConfiguration<WorkOrderStatusItem>
{
    public void Configure(EntityTypeBuilder<WorkOrderStatusItem> builder)
    {
        builder.ToTable("WorkOrderStatusItem");

        builder.HasKey(i => i.Id);
        builder.HasIndex(i => i.Id).IsUnique();

        builder.Property(i => i.Id);
        builder.Property(i => i.Name);
        builder.Property(i => i.IsSelected);
    }
}
