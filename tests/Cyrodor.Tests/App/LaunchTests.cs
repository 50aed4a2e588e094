using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Views;
using Cyrodor.Tests.Api;
using Microsoft.Maui.Controls;
using Xunit;

namespace Cyrodor.Tests.App;

[Collection(ServerCollection.Name)]
public class LaunchTests(ServerFixture server)
{
    [Fact]
    public void Launch_ShowsMainPage_AndPushesLogin_WhenNobodyIsLoggedIn()
    {
        using var app = AppFixture.Start(server);

        var stack = Assert.IsType<NavigationPage>(app.Window.Page).Navigation.NavigationStack;
        Assert.Equal([typeof(MainPage), typeof(LoginPage)], stack.Select(i => i.GetType()));
    }

    [Fact]
    public void Launch_WithAWorkerLoggedIn_StaysOnMainPage()
    {
        using var app = AppFixture.Start(server, new ClientEmployee { Id = 2, Name = "Maria Santos", LocationId = 28 });

        var main = Assert.IsType<MainPage>(app.Page);
        Assert.Equal(2, main.ViewModel!.LoggedInEmployee.Id);
    }

    [Fact]
    public void EveryScreenTheFactoriesMake_OpensThroughPageFactory()
    {
        using var app = AppFixture.Start(server);
        var screens = typeof(PageFactory).Assembly.GetTypes().SelectMany(i => i.GetInterfaces())
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPageFactory<>))
            .Select(i => i.GetGenericArguments()[0]).Distinct().ToList();

        Assert.Equal(23, screens.Count);
        foreach (var screen in screens)
        {
            Assert.IsType(screen, typeof(PageFactory).GetMethod(nameof(PageFactory.Get), Type.EmptyTypes)!.MakeGenericMethod(screen).Invoke(app.Pages, null));
        }
    }
}
