using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class MtaJobAnswerConfiguration : IEntityTypeConfiguration<MtaJobAnswer>
    {
        public void Configure(EntityTypeBuilder<MtaJobAnswer> builder)
        {
            builder.ToTable("tblMtaJobAnswer");
            builder.HasKey(i=>i.Id);
            builder.HasIndex(i=>i.Id).IsUnique(true);
            builder.Property(i=>i.Id);
            builder.Property(i=>i.QuestionId);
            builder.Property(i=>i.EmployeeId);
            builder.Property(i=>i.MtaJobId);
            builder.Property(i=>i.Answer);
            builder.Property(i=>i.AnswerDateTime);
        }
    }
}
