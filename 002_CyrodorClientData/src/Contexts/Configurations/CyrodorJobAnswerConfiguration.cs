/*
 * Maps job answers onto table tblMtaJobAnswer, keyed by Id with an extra unique index on that
 * column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class CyrodorJobAnswerConfiguration : IEntityTypeConfiguration<CyrodorJobAnswer>
    {
        public void Configure(EntityTypeBuilder<CyrodorJobAnswer> builder)
        {
            builder.ToTable("tblMtaJobAnswer");
            builder.HasKey(i=>i.Id);
            builder.HasIndex(i=>i.Id).IsUnique(true);
            builder.Property(i=>i.Id);
            // QuestionId, EmployeeId and CyrodorJobId are declared here only as scalar properties,
            // with no relationship configured between them.
            builder.Property(i=>i.QuestionId);
            builder.Property(i=>i.EmployeeId);
            builder.Property(i=>i.CyrodorJobId);
            builder.Property(i=>i.Answer);
            builder.Property(i=>i.AnswerDateTime);
        }
    }
}
