using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiJobEntryServiceTests
{
    readonly ServerFixture server;
    readonly ApiJobEntryService api = new();

    public ApiJobEntryServiceTests(ServerFixture server)
    {
        this.server = server;
        server.Reset();
    }

    async Task<IEnumerable<int>> Query(List<int> locationIds, List<int> statusIds, bool today = true, string customer = null, string foreman = null) =>
        (await api.GetDispatchWorkOrders(new DispatchWorkOrderRequest
        {
            LocationIds = locationIds,
            StatusItems = statusIds.Select(i => new WorkOrderStatusItem { Id = i, IsSelected = true }).ToList(),
            StartDate = today ? DateTime.Today : null,
            EndDate = today ? DateTime.Today.AddDays(1).AddMilliseconds(-1) : null,
            Customer = customer,
            CrewForeman = foreman
        })).Select(i => i.WorkOrderId);

    [Fact]
    public async Task GetDispatchWorkOrders_FiltersByLocationStatusDatesAndTexts()
    {
        Assert.Equal([1001, 1002], await Query([28], [1, 2]));
        Assert.Equal([1001], await Query([28], [1]));
        Assert.Equal([1002], await Query([28], [1, 2], customer: "library"));
        Assert.Equal([1001, 1002, 1003], await Query([28], [1, 2], today: false));
        Assert.Equal([1004, 1005], await Query([28, 31], [1, 2], foreman: "herrera"));
    }

    [Fact]
    public async Task GetAdditionalJobInfo_AndUpdateWorkOrderIds_MoveOnlyThatEmployeesJobs()
    {
        var info = Assert.Single(await api.GetAdditionalJobInfo([1002, 9999]));
        Assert.Equal(("Antigo Public Library", "Irrigation Service"), (info.Customer, info.Service));

        server.State.Jobs.AddRange([new JobEntry { UniqueId = "a", EmployeeId = 3, WorkOrderId = 1001 }, new JobEntry { UniqueId = "b", EmployeeId = 4, WorkOrderId = 1001 }]);
        await api.UpdateWorkOrderIds(1001, 1002, 3);

        Assert.Equal([1002, 1001], server.State.Jobs.Select(i => i.WorkOrderId));
    }
}
