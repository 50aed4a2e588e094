/*
 * Maps job questions onto table tblMtaJobQuestion and links each question to its follow-up
 * questions through a self-referencing one-to-many relationship on the same table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class CyrodorJobQuestionConfiguration : IEntityTypeConfiguration<CyrodorJobQuestion>
    {
        public void Configure(EntityTypeBuilder<CyrodorJobQuestion> builder)
        {
            builder.ToTable("tblMtaJobQuestion");
            builder.HasKey(i => i.Id);
            builder.HasIndex(i => i.Id).IsUnique(true);
            builder.Property(i=>i.Id);
            builder.Property(i=>i.MmsQuestionId);
            builder.Property(i=>i.Question);
            builder.Property(i=>i.LocationId);
            builder.Property(i=>i.IsJobStart);
            builder.Property(i=>i.IsJobEnd);
            builder.Property(i=>i.IsRequired);
            builder.Property(i=>i.IsActive);
            builder.Property(i => i.AnswerValueType);
            builder.Property(i => i.ParentQuestionId);
            builder.Property(i => i.DropdownAnswerOptions);
            // A question's FollowupQuestions are the rows whose ParentQuestionId equals its Id,
            // and WithOne() gives the child no navigation back. For example, rows 7 and 9 with
            // ParentQuestionId 4 load as follow-ups of question 4.
            builder.HasMany(i => i.FollowupQuestions).WithOne().HasForeignKey(i=>i.ParentQuestionId);
        }
    }
}
