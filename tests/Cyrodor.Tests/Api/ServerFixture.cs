using System.Net;
using System.Net.Sockets;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Stubs.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// A heat-stress test moves the process into another time zone for a while, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyrodor.Tests.Api;

/// <summary>
/// The back-end and weather stand-in (stubs/Server) started in this process on a free loopback
/// port, once for all tests of ServerCollection. Each test calls Reset first; State is the
/// server's in-memory state, to arrange what it holds and read what it received.
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
    WebApplication app;

    public string Address { get; private set; }

    public ServerState State => app.Services.GetRequiredService<ServerState>();

    public async Task InitializeAsync()
    {
        app = StubServer.Create("--urls", "http://127.0.0.1:0");
        await app.StartAsync();
        Address = app.Urls.First().TrimEnd('/') + "/";
    }

    /// <summary>
    /// Puts the server's state back to its seed and points ApiSettings at the server.
    /// </summary>
    public ServerState Reset()
    {
        State.Reset();
        ApiSettings.BaseAddress = Address;
        ApiSettings.WeatherAddress = Address + "weather/";
        return State;
    }

    /// <summary>
    /// A loopback address where nothing listens: the server is down.
    /// </summary>
    public static string DownAddress()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}/";
    }

    public async Task DisposeAsync() => await app.DisposeAsync();
}

/// <summary>
/// ApiSettings is static, so every test that uses the server runs in this one collection.
/// </summary>
[CollectionDefinition(Name)]
public class ServerCollection : ICollectionFixture<ServerFixture>
{
    public const string Name = "Server";
}
