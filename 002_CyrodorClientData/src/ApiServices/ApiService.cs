using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace Cyrodor.Client.Data.ApiServices;

/// <summary>
/// The base addresses of the back end and of the weather service. The app sets them once at start
/// from its settings file, so every API class, however it is created, reaches the same servers.
/// </summary>
public static class ApiSettings
{
    public static string BaseAddress { get; set; } = string.Empty;
    public static string WeatherAddress { get; set; } = string.Empty;
}

/// <summary>
/// Shared HTTP plumbing of the API classes: JSON in the web defaults (camelCase, case-insensitive,
/// enums as numbers), and a failed call throws unless the caller asked for null on 404.
/// </summary>
public abstract class ApiService
{
    protected static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    static readonly HttpClient Client = new();

    protected static async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null, bool nullWhenNotFound = false)
    {
        using var response = await SendAsync(method, new Uri(new Uri(ApiSettings.BaseAddress), path), body);
        if (nullWhenNotFound && response.StatusCode == HttpStatusCode.NotFound) return default;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
    }

    protected static async Task SendAsync(HttpMethod method, string path, object body)
    {
        using var response = await SendAsync(method, new Uri(new Uri(ApiSettings.BaseAddress), path), body);
        response.EnsureSuccessStatusCode();
    }

    protected static Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri uri, object body)
    {
        var request = new HttpRequestMessage(method, uri);
        if (body is not null) request.Content = JsonContent.Create(body, body.GetType(), options: JsonOptions);
        request.Headers.UserAgent.ParseAdd("Cyrodor/1.0");
        return Client.SendAsync(request);
    }
}
