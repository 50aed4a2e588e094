/*
 * Lets the Entity Framework design-time tools build a MigrationContext on SQLite, so migrations
 * can be generated without the running app.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Cyrodor.Client.Data.Contexts
{
    public class MigrationContextDesignTimeFactory : IDesignTimeDbContextFactory<MigrationContext>
    {
        private const string DatabaseName = "CyrodorMigrationDb.db3";
        private static readonly string DatabasePath = Path.Combine("", DatabaseName);
        
        public MigrationContext CreateDbContext(string[] args)
        {
            // The arguments passed by the tools are ignored. The context's constructor migrates
            // this database file as soon as it is created.
            var options = new DbContextOptionsBuilder<MigrationContext>()
                .UseSqlite($"DataSource={DatabasePath}")
                .Options;
            return new MigrationContext(options);
        }
    }
}
