using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class SecurityLocationConfiguration : IEntityTypeConfiguration<SecurityLocation>
{
    public void Configure(EntityTypeBuilder<SecurityLocation> builder)
    {
        builder.ToTable("SecurityLocation");

        builder.HasKey(i => i.Id);
        builder.HasIndex(i => i.Id).IsUnique();

        builder.Property(i => i.Id);
        builder.Property(i => i.Name);
        builder.Property(i => i.EmployeeId);
        builder.Property(i => i.IsSelected);
    }
}
