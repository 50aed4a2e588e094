/*
 * Maps client push notifications onto table tblMtaPushNotification, storing the repeat frequency
 * as an integer and leaving LocationId out of the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Enums;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class CyrodorPushNotificationConfiguration : IEntityTypeConfiguration<ClientPushNotification>
    {
        public void Configure(EntityTypeBuilder<ClientPushNotification> builder)
        {
            builder.ToTable("tblMtaPushNotification");
            builder.HasKey(i => i.Id);
            builder.Property(i=>i.Id);
            builder.Property(i=>i.NotificationId);
            builder.Property(i=>i.NotificationTitle);
            builder.Property(i=>i.Notification);
            builder.Property(i=>i.NotificationTime);
            // The enum is written as its int value and cast back on read. Renaming its members
            // keeps stored rows valid, but renumbering them changes what those rows mean.
            builder.Property(i=>i.RepeatFrequency).HasConversion(i=>(int)i, i=> (RepeatFrequency)i);
            // Because it is ignored, LocationId is neither saved nor filled in when rows are
            // loaded.
            builder.Ignore(i => i.LocationId);
        }
    }
}
