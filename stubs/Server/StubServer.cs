// Stand-in for the product's back end and the public NOAA-style weather service: the web host,
// on the address in appsettings.json (or --urls), with its state seeded from the seed file.
namespace Cyrodor.Stubs.Server;

public static class StubServer
{
    public static WebApplication Create(params string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var state = new ServerState(Path.Combine(AppContext.BaseDirectory, builder.Configuration["SeedFile"] ?? "seed.json"));
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            await state.Gate.WaitAsync();
            try { await next(); }
            finally { state.Gate.Release(); }
        });
        app.MapBackEnd();
        app.MapWeather();
        return app;
    }
}
