/*
 * Base class for query-only contexts. By default its queries run without change tracking, and
 * every SaveChanges overload throws. Derived contexts can read, but any attempt to persist fails
 * at runtime.
 */
using Microsoft.EntityFrameworkCore;

namespace Cyrodor.Client.Data.Contexts
{
    /// <summary>
    /// Represents a READ-ONLY context used for queries against Local database
    /// </summary>
    /// <typeparam name="T">The implementation type of the DbContext</typeparam>
    public abstract class ReadContext<T> : DbContext where T: DbContext
    {
        /// <summary>
        /// Passing keepChangeTracking as true leaves EF Core's default tracking on. Use it only
        /// when callers rely on returned entities being tracked, for example when the same row from
        /// two queries must be the same object.
        /// </summary>
        protected ReadContext(DbContextOptions<T> options, bool keepChangeTracking = false) 
            : base(options)
        {
            if (!keepChangeTracking)
            {
                DisableChangeTracking();
            }
        }

        private void DisableChangeTracking()
        {
            // NoTracking applies to every query on this instance unless a query opts back in with
            // AsTracking.
            ChangeTracker.QueryTrackingBehavior 
                = QueryTrackingBehavior.NoTracking;
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = new())
        {
            throw new NotImplementedException("This the READ-ONLY context.");
        }

        public override int SaveChanges()
        {
            throw new NotImplementedException("This the READ-ONLY context.");
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess,
            CancellationToken cancellationToken = new CancellationToken())
        {
            throw new NotImplementedException("This the READ-ONLY context.");
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            throw new NotImplementedException("This the READ-ONLY context.");
        }
    }
}
