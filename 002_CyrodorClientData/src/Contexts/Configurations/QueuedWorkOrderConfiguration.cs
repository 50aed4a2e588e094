/*
 * Maps QueuedWorkOrder to the QueuedWorkOrder table, using the work order id itself as the primary
 * key, so the table holds at most one row per work order. Other columns are mapped by convention.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Data.Contexts.Configurations
{
    public class QueuedWorkOrderConfiguration : IEntityTypeConfiguration<QueuedWorkOrder>
    {
        public void Configure(EntityTypeBuilder<QueuedWorkOrder> builder)
        {
            builder.ToTable("QueuedWorkOrder");
            // Saving a second row whose WorkOrderId is already present conflicts with this key.
            builder.HasKey(i=>i.WorkOrderId);
            builder.Property(i => i.WorkOrderId);
            builder.Property(i => i.LocationId);
            builder.Property(i => i.WorkOrderDate);
            builder.Property(i => i.CompleteDate);
            builder.Property(i => i.CancelDate);
            builder.Property(i => i.Customer);
            builder.Property(i => i.Service);
            builder.Property(i => i.CrewForeman);
            builder.Property(i => i.WoMemo);
            builder.Property(i => i.SchedulerMemo);
            // Status is stored as the integer value of WorkOrderStatus and cast back on read.
            builder.Property(i => i.Status).HasConversion(i => (int)i, i => (WorkOrderStatus)i);
        }
    }
}
