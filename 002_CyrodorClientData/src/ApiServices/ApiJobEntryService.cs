using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiJobEntryService : ApiService
{
    public Task<List<DispatchWorkOrderData>> GetDispatchWorkOrders(DispatchWorkOrderRequest request) =>
        SendAsync<List<DispatchWorkOrderData>>(HttpMethod.Post, "api/dispatch/work-orders/query", request);

    public Task<List<JobEntryInfo>> GetAdditionalJobInfo(List<int> workOrderIds) =>
        SendAsync<List<JobEntryInfo>>(HttpMethod.Post, "api/jobs/info", workOrderIds);

    /// <summary>
    /// Moves the employee's jobs on the old work order to the new one.
    /// </summary>
    public Task UpdateWorkOrderIds(int oldWorkOrderId, int newWorkOrderId, int employeeId) =>
        SendAsync(HttpMethod.Put, $"api/jobs/work-orders/{oldWorkOrderId}?newWorkOrderId={newWorkOrderId}&employeeId={employeeId}", null);
}
