/*
 * Maps HeatStressAcknowledgementItem onto HeatStressAcknowledgements in schema dbo, naming each
 * column explicitly so that the stored names stay fixed if properties are renamed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class HeatStressAcknowledgementConfiguration : IEntityTypeConfiguration<HeatStressAcknowledgementItem>
{
    public void Configure(EntityTypeBuilder<HeatStressAcknowledgementItem> builder)
    {
        builder.ToTable("HeatStressAcknowledgements", "dbo");

        builder.HasKey(i => i.Id);
        // The key is stored under HeatStressAcknowledgementId rather than Id, so raw SQL must use
        // that name.
        builder.Property(i => i.Id).HasColumnName("HeatStressAcknowledgementId");
        builder.Property(i => i.PhoneNumber).HasColumnName("PhoneNumber");
        builder.Property(i => i.EmployeeId).HasColumnName("EmployeeId");
        builder.Property(i => i.SignatureData).HasColumnName("SignatureData");
        builder.Property(i => i.PhotoData).HasColumnName("PhotoData");
        builder.Property(i => i.AcknowledgementDateTime).HasColumnName("AcknowledgementDateTime");
        // CastingConverter stores the status as its int value, and any stored integer casts back
        // without a check.
        builder.Property(i => i.Status).HasColumnName("Status").HasConversion(new CastingConverter<Domain.Enums.HeatStressStatus, int>());
    }
}
