/*
 * Maps DispatchFilter onto the DispatchFilter table, with Id as the primary key and four more
 * columns named after their properties; no extra index is declared.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Dtos;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class DispatchFilterConfiguration : IEntityTypeConfiguration<DispatchFilter>
{
    public void Configure(EntityTypeBuilder<DispatchFilter> builder)
    {
        builder.ToTable("DispatchFilter");

        builder.HasKey(i => i.Id);

        builder.Property(i => i.Id);
        builder.Property(i => i.Service);
        builder.Property(i => i.Customer);
        builder.Property(i => i.CrewForeman);
        builder.Property(i => i.ShowMemo);
    }
}
