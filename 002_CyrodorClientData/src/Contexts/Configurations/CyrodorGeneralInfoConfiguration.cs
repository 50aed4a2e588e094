/*
 * Maps the general configuration entity onto table tblMtaGeneralConfiguration for Entity Framework
 * Core, which runs Configure while building its model. The listed properties keep conventional
 * column names and types, since no names, lengths or conversions are given.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class CyrodorGeneralInfoConfiguration : IEntityTypeConfiguration<CyrodorGeneralConfiguration>
    {
        public void Configure(EntityTypeBuilder<CyrodorGeneralConfiguration> builder)
        {
            builder.ToTable("tblMtaGeneralConfiguration");
            builder.HasKey(i=>i.Id);
            // Adds a unique index on Id alongside the primary key on that same column.
            builder.HasIndex(i=>i.Id).IsUnique(true);
            builder.Property(i=>i.Id);
            builder.Property(i=>i.LocationId);
            builder.Property(i=>i.ShowCompleteOption);
            builder.Property(i=>i.SnowJobTypesStartMonth);
            builder.Property(i=>i.SnowJobTypesEndMonth);
            builder.Property(i=>i.RequireLocationTracking);
            builder.Property(i=>i.AskLunchQuestion);
            builder.Property(i=>i.LunchTime);
            builder.Property(i=>i.AllowStartTimeEdits);
        }
    }
}
