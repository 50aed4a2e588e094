// Stand-in for the product's back end and the public NOAA-style weather service:
// `dotnet run --project stubs/Server` serves both on 127.0.0.1:5080 (back end under /api, weather under /weather).
Cyrodor.Stubs.Server.StubServer.Create(args).Run();
