/*
 * Maps ClientMaterialEntry to tblMaterialEntry, keyed by Id with a separate unique index on it.
 * Every column except the unit is mapped by convention.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Enums;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class MaterialEntryConfiguration : IEntityTypeConfiguration<ClientMaterialEntry>
    {
        public void Configure(EntityTypeBuilder<ClientMaterialEntry> builder)
        {
            builder.ToTable("tblMaterialEntry");
            builder.HasKey(i=>i.Id);
            builder.HasIndex(i => i.Id).IsUnique(true);
            builder.Property(i=>i.JobId);
            builder.Property(i=>i.Quantity);
            // The unit is saved as the enum's integer, so renumbering UnitOfMeasure members
            // changes what stored rows mean.
            builder.Property(i=>i.UnitOfMeasure).HasConversion(i=>(int)i,i=>(UnitOfMeasure)i);
            builder.Property(i=>i.EmpId);
            builder.Property(i => i.WorkId);
            builder.Property(i => i.CreateDate);
        }
    }
}
