/*
 * Maps JobTypeDto to the JobType table with Id as the primary key, and maps the JobType column by
 * convention.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Dtos;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class JobTypeConfiguration : IEntityTypeConfiguration<JobTypeDto>
    {
        public void Configure(EntityTypeBuilder<JobTypeDto> builder)
        {
            builder.ToTable("JobType");
            builder.HasKey(i => i.Id);
            builder.Property(i => i.Id);
            builder.Property(i => i.JobType);
        }
    }
}
