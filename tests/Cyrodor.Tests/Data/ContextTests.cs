using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Data.Models.Weather;
using Cyrodor.Domain.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Cyrodor.Tests.Data;

public class ContextTests
{
    [Fact]
    public async Task BothContexts_CreateTheSchemaOnSqlite_AndRoundTripAJobEntry()
    {
        var file = Path.Combine(Path.GetTempPath(), $"cyrodor-{Guid.NewGuid():N}.db3");
        var connection = $"Data Source={file};Pooling=False";
        try
        {
            await using (var read = new CyrodorReadContext(new DbContextOptionsBuilder<CyrodorReadContext>().UseSqlite(connection).Options))
                Assert.Empty(await read.Jobs.ToListAsync());

            var job = ClientJobEntry.StartJob(42, JobType.Maintenance, [new ClientEmployee { Id = 3 }], "555", "14", new LocationData(44.5, -89.5), 3, "1.0")[0];
            await using (var write = new CyrodorWriteContext(new DbContextOptionsBuilder<CyrodorWriteContext>().UseSqlite(connection).Options))
            {
                await write.AddAsync(job.PauseJob(new LocationData(44.6, -89.6)));
                await write.AddAsync(new ClientVersionInfo { VersionCode = 7, VersionName = "1.7" });
                await write.SaveChangesAsync();
            }

            await using var reread = new CyrodorReadContext(new DbContextOptionsBuilder<CyrodorReadContext>().UseSqlite(connection).Options);
            var stored = await reread.Jobs.SingleAsync();
            Assert.Equal((job.UniqueId, 42, 3, JobStatus.Paused, JobType.Maintenance), (stored.UniqueId, stored.WorkOrderId, stored.EmployeeId, stored.Status, stored.Type));
            Assert.Equal(44.6, stored.EndLatitude!.Value, 6);
            Assert.NotNull(stored.PauseTime);
            Assert.Equal(7, (await reread.VersionInfo.SingleAsync()).VersionCode);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void MigrationContext_ModelsEveryTableOfTheAppsContexts()
    {
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        using var migration = new MigrationContext(new DbContextOptionsBuilder<MigrationContext>().UseSqlite(connection).Options);
        using var read = new CyrodorReadContext(new DbContextOptionsBuilder<CyrodorReadContext>().UseSqlite(connection).Options);

        Assert.Equal(read.Model.GetEntityTypes().Select(i => i.GetTableName()).Order(), migration.Model.GetEntityTypes().Select(i => i.GetTableName()).Order());
    }

    [Theory]
    [InlineData(85, 90, 101.78)] // humid: the adjustment is added
    [InlineData(100, 10, 94.12)] // dry: the adjustment is subtracted
    public void OpenWeatherHeatIndex_AdjustsForHumidityAsTheWeatherServiceDoes(decimal temperature, int humidity, double expected)
    {
        var weather = new OpenWeatherData { Main = new(), Wind = new() };

        Assert.Equal(expected, (double)weather.GetHeatIndex(temperature, humidity, 5), 2);
    }
}
