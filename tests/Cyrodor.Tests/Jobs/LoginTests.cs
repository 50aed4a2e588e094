using System.Reflection;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Platforms.Android.Services;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views;
using Cyrodor.Domain.Enums;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

[Collection(ServerCollection.Name)]
public class LoginTests(ServerFixture server)
{
    static Type[] Stack(AppFixture app) => app.Window.Page!.Navigation.NavigationStack.Select(i => i.GetType()).ToArray();

    [Fact]
    public void PhoneLogin_StoresTheWorkerWithTheRefreshedData_AndReturnsToMainPage()
    {
        using var app = AppFixture.Start(server);

        app.Phone.Command("type entry1 2");
        app.Phone.Command("tap Log In");

        Assert.Equal([typeof(MainPage)], Stack(app));
        using var db = app.Read();
        Assert.Equal(2, db.CrewMembers.Single(i => i.IsLoggedIn).Id);
        Assert.Equal([1, 2, 3, 4], db.CrewMembers.Select(i => i.Id).OrderBy(i => i));
        Assert.Equal([28, 31], db.SecurityLocations.Select(i => i.Id).OrderBy(i => i));
        Assert.Equal(2, db.UserSettings.Single().EmployeeId);
        Assert.Equal(93.56m, db.HeatIndexData.Single().HeatIndexValue);
        Assert.Equal([1001, 1002], db.DispatchWorkOrders.Select(i => i.WorkOrderId).OrderBy(i => i));
        Assert.True(db.GeneralConfigs.Single().RequireLocationTracking);
        Assert.NotEmpty(db.CyrodorJobQuestions);
        Assert.NotEmpty(db.JobTypes);
        Assert.NotEmpty(db.PushNotifications);
        Assert.Contains(db.SystemConfig, i => i.Name == "PhoneNumber" && i.Value == "17155550102");
    }

    [Fact]
    public void TabletLogin_IsVerifiedWithoutAPhoneNumber_AndReportsTheTabletInTelemetry()
    {
        using var app = AppFixture.Start(server, facts: f => (f.Idiom, f.Model, f.LineNumber) = ("Tablet", "Galaxy Tab A8", ""));

        app.Phone.Command("type entry1 2");
        app.Phone.Command("tap Log In");

        Assert.Equal([typeof(MainPage)], Stack(app));
        using var db = app.Read();
        Assert.Equal(2, db.CrewMembers.Single(i => i.IsLoggedIn).Id);
        Assert.Equal("Galaxy Tab A8 Tablet - ID: 4f2a9c81d3e7b650", app.Services.GetRequiredService<ITelemetryData>().PhoneNumber);
    }

    class ServiceStarts : IForegroundServiceHandler
    {
        public int Count;
        public void StartForegroundServices() => Count++;
    }

    [Theory]
    [InlineData(1, "+17155550101", EmployeeVerificationState.Verified, true)]
    [InlineData(0, "+17155550101", null, false)]
    [InlineData(2, "+17155559999", EmployeeVerificationState.Mismatch, false)]
    public void Login_StoresAndStartsServicesOnlyForAVerifiedId(int id, string line, EmployeeVerificationState? state, bool loggedIn)
    {
        using var app = AppFixture.Start(server, facts: f => f.LineNumber = line);
        var services = new ServiceStarts();
        var vm = ActivatorUtilities.CreateInstance<LoginViewModel>(app.Services, services);
        vm.EmployeeId = id;

        var employee = app.Run(() => vm.Login());

        Assert.Equal(state, employee?.VerificationState);
        using var db = app.Read();
        Assert.Equal(loggedIn ? new[] { id } : [], db.CrewMembers.Where(i => i.IsLoggedIn).Select(i => i.Id));
        Assert.Equal(loggedIn ? 1 : 0, services.Count);
        Assert.Equal(loggedIn, server.State.Settings.Any(i => i.EmployeeId == 1));
    }

    [Theory]
    [InlineData("", "InvalidIdTitle")]
    [InlineData("network off", "NoConnection")]
    [InlineData("location off", "LocationDisabledTitle")]
    [InlineData("location denied", "LocationDisabledTitle")]
    public void LoginPage_StaysWithAnAlert_WhenItsChecksFail(string before, string title)
    {
        using var app = AppFixture.Start(server, facts: f => f.GrantedPermissions.RemoveAll(i => before == "location denied" && i.Contains("_LOCATION")));

        if (before != "")
        {
            if (before != "location denied") app.Phone.Command(before);
            app.Phone.Command("type entry1 2");
        }
        app.Phone.Command("tap Log In");

        Assert.Equal(TranslateHelper.Translate(title), Assert.Single(app.Phone.Alerts).Title);
        Assert.IsType<LoginPage>(app.Page);
    }

    [Fact]
    public void LogOutFromSettings_LogsTheWorkerOut_AndShowsLoginOverMainPage()
    {
        using var app = AppFixture.Start(server, Maria);

        app.Phone.Command("tap settings.svg");
        app.Phone.Command("tap Log Out");
        app.Phone.Command("answer yes");

        Assert.Equal([typeof(MainPage), typeof(LoginPage)], Stack(app).Distinct());
        using var db = app.Read();
        var maria = db.CrewMembers.Single(i => i.Id == 2);
        Assert.False(maria.IsLoggedIn);
        Assert.NotNull(maria.LoggedOutTime);
    }

    [Theory]
    [InlineData(6, EmployeeState.OffJob, true)]
    [InlineData(5, EmployeeState.OffJob, false)]
    [InlineData(7, EmployeeState.OnJob, false)]
    public void AutomaticLogout_LogsOutAWorkerIdleSixHours_AndShowsLogin(int hoursAgo, EmployeeState state, bool loggedOut)
    {
        using var app = AppFixture.Start(server, Maria);
        using (var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext())
        {
            write.Update(Maria.Login() with { JobState = state });
            write.Add(new ClientUserSettings { EmployeeId = 2, LastJobEndTime = DateTime.Now.AddHours(-hoursAgo) });
            write.SaveChanges();
        }
        app.Phone.Command("tap settings.svg");

        var check = typeof(AutomaticLogoutService).GetMethod("CheckLogoutTimer", BindingFlags.NonPublic | BindingFlags.Static)!;
        app.Run(() => (Task)check.Invoke(null, null)!);
        app.Phone.Settle();

        using var db = app.Read();
        Assert.Equal(!loggedOut, db.CrewMembers.Single(i => i.Id == 2).IsLoggedIn);
        Assert.Equal([typeof(MainPage), loggedOut ? typeof(LoginPage) : typeof(SettingsPage)], Stack(app).Distinct());
    }
}
