/*
 * Maps DispatchWorkOrderData onto the DispatchWorkOrder table, keyed by WorkOrderId so that each
 * work order is stored at most once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Data.Contexts.Configurations;

public class DispatchWorkOrderConfiguration : IEntityTypeConfiguration<DispatchWorkOrderData>
{
    public void Configure(EntityTypeBuilder<DispatchWorkOrderData> builder)
    {
        builder.ToTable("DispatchWorkOrder");

        builder.HasKey(i => i.WorkOrderId);

        builder.Property(i => i.WorkOrderId);
        builder.Property(i => i.LocationId);
        builder.Property(i => i.WorkOrderDate);
        builder.Property(i => i.CompleteDate);
        builder.Property(i => i.CancelDate);
        builder.Property(i => i.Customer);
        builder.Property(i => i.Service);
        builder.Property(i => i.CrewForeman);
        // Status is stored as the integer value of the enum and cast back on read. The cast is not
        // checked, so an integer with no WorkOrderStatus member loads as an undefined enum value
        // instead of failing.
        builder.Property(i => i.Status).HasConversion(i => (int)i, i => (Domain.Enums.WorkOrderStatus)i);
        builder.Property(i => i.IsQueued);
        builder.Property(i => i.WoMemo);
        builder.Property(i => i.EndDate);

        // These two display flags are not persisted, while SchedulerMemo below is.
        builder.Ignore(i => i.ShowMemo);
        builder.Ignore(i => i.ShowSchedulerMemo);
        builder.Property(i => i.SchedulerMemo);
    }
}
