using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiHeatStressAcknowledgementService : ApiService
{
    /// <summary>
    /// One group per employee asked, with the results per day.
    /// </summary>
    public Task<List<EmployeeHeatStressCheck>> CheckHeatStressAcknowledgements(List<int> employeeIds) =>
        SendAsync<List<EmployeeHeatStressCheck>>(HttpMethod.Post, "api/heat-stress/checks", employeeIds);

    public Task CreateHeatStressAcknowledgements(List<HeatStressAcknowledgementItem> items) =>
        SendAsync(HttpMethod.Post, "api/heat-stress/acknowledgements", items);

    public Task SubmitHeatStressTrackingItems(List<ClientHeatStressTracking> items) =>
        SendAsync(HttpMethod.Post, "api/heat-stress/tracking", items);
}
