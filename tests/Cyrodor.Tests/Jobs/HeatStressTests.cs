using System.Reflection;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Platforms.Android.Services;
using Cyrodor.Client.Services;
using Cyrodor.Client.Views;
using Cyrodor.Client.Views.Modals;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

[Collection(ServerCollection.Name)]
public class HeatStressTests(ServerFixture server)
{
    static ClientEmployee Maria => new() { Id = 2, Name = "Maria Santos", LocationId = 28 };

    // Maria logged in, with Dale and Jenny in her crew.
    AppFixture Start()
    {
        var app = AppFixture.Start(server, Maria);
        using var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext();
        write.AddRange(new ClientEmployee { Id = 1, Name = "Dale Kowalski", LocationId = 28 }, new ClientEmployee { Id = 4, Name = "Jenny Olson", LocationId = 28 });
        write.SaveChanges();
        return app;
    }

    static HeatStressAcknowledgement OpenModal(AppFixture app, params ClientEmployee[] employees)
    {
        var modal = app.Pages.Get<HeatStressAcknowledgement, HeatStressAcknowledgementData>(new HeatStressAcknowledgementData { EmployeesRequiringAcknowledgement = [.. employees] });
        app.Run(() => app.Window.Navigation.PushModalAsync(modal));
        app.Phone.Settle();
        return modal;
    }

    [Fact]
    public void Acknowledgement_StoresEachWorkersPhotoAndSignature_StampsThem_AndRunsTheOpenersContinuation()
    {
        using var app = Start();
        var dale = app.Read().CrewMembers.Single(i => i.Id == 1);
        var modal = OpenModal(app, dale, Maria);
        var continued = false;
        modal.SetOnAcknowledgementCompleted(() => continued = true);

        app.Acknowledge("Next");
        app.Acknowledge("Previous");
        Assert.Equal(1, modal.ViewModel.CurrentEmployee.Id);
        Assert.False(modal.ViewModel.HasPhotoAndSignature); // Dale signs again, not with Maria's photo and signature
        app.Acknowledge("Next");
        app.Acknowledge("Submit");

        Assert.True(continued);
        Assert.DoesNotContain(modal, app.Window.Navigation.ModalStack);
        using var read = app.Read();
        var stored = read.HeatStressAcknowledgements.OrderBy(i => i.EmployeeId).ToList();
        Assert.Equal([1, 2], stored.Select(i => i.EmployeeId));
        Assert.All(stored, i =>
        {
            Assert.Equal(HeatStressStatus.Complete, i.Status);
            Assert.Equal([0xFF, 0xD8], i.PhotoData[..2]); // JPEG, resized
            Assert.Equal([0xFF, 0xD8], i.SignatureData[..2]);
        });
        Assert.All(read.CrewMembers.Where(i => i.Id <= 2), i => Assert.Equal(DateTime.Today, i.LastHeatStressAcknowledgement?.Date));
    }

    [Fact]
    public void HeatIndex_OfTheDevicesLocalDay_IsReadAtLoginAndAtTheHeatCheck_InAZoneBehindUtc()
    {
        var zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Pacific/Honolulu"); // the afternoon's hours fall on the next UTC day
        TimeZoneInfo.ClearCachedData();
        try
        {
            using var app = AppFixture.Start(server);
            app.Phone.Command("type entry1 2");
            app.Phone.Command("tap Log In");
            Assert.Equal(93.56m, app.Read().HeatIndexData.Single().HeatIndexValue); // 34.2 C at 15:00

            using (var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext())
            {
                write.RemoveRange(write.Set<HeatIndex>());
                write.SaveChanges();
            }
            var crew = app.Read().CrewMembers.Where(i => i.Id == 2).AsEnumerable().Select(i => i with { IsSelected = true }).ToList();
            app.Run(() => app.Services.GetRequiredService<GetEmployeesNeedingHeatStressService>().GetEmployeesRequiringHeatAcknowledgement(crew));
            Assert.Equal(93.56m, app.Read().HeatIndexData.Single().HeatIndexValue);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void PolicyLink_ShowsThePolicyInThePickedLanguage_AndDoneReturns()
    {
        using var app = Start();
        var modal = OpenModal(app, Maria);

        app.Phone.Command("tap heat stress policy");
        var policy = Assert.IsType<FullAcknowledgementModal>(app.Page);
        var text = policy.GetVisualTreeDescendants().OfType<Label>().Single();
        foreach (var (language, label) in new[] { ("Spanish", LanguageLabel.Spanish), ("Creole", LanguageLabel.Creole),
                     ("Filipino", LanguageLabel.Filipino), ("Burmese", LanguageLabel.Burmese), ("English", LanguageLabel.English) })
        {
            app.Phone.Command("pick LanguagePicker " + language);
            Assert.Equal(label, text.Text);
            Assert.Matches("105|၁၀၅", text.Text); // every language names the same fitness range
        }
        app.Phone.Command("tap Done");

        Assert.Same(modal, app.Page);
    }

    [Fact]
    public void ManageHeatStress_AcknowledgesADay_ShowsItUnsent_AndResendSendsIt()
    {
        using var app = Start();
        app.Phone.Command("tap Manage Heat Stress");
        var page = Assert.IsType<ManageHeatStressPage>(app.Page);
        var twoDaysAgo = DateTime.Today.AddDays(-2);
        var jenny = () => page.ViewModel.HeatStressResults.Single(i => i.EmployeeId == 4);
        var day = () => jenny().Results.Single(i => i.Date == twoDaysAgo);
        Assert.Equal(["Dale Kowalski", "Jenny Olson", "Maria Santos"], page.ViewModel.HeatStressResults.Select(i => i.EmployeeName));
        Assert.Equal(HeatStressStatus.IncompleteEntry, day().Status);

        app.Phone.Command("tap Jenny Olson");
        app.Phone.Command("tap list2 5 Acknowledge");
        var modal = Assert.IsType<HeatStressAcknowledgement>(app.Page);
        Assert.Equal((4, twoDaysAgo), (modal.ViewModel.CurrentEmployee.Id, modal.ViewModel.AcknowledgementOverrideDate));
        app.Acknowledge("Submit");

        Assert.Same(page, app.Page);
        Assert.Equal(HeatStressStatus.ReadyToSave, day().Status);
        app.Phone.Command("tap Jenny Olson");
        Assert.True(jenny().IsExpanded);
        app.Phone.Command("tap list2 5 Resend");

        Assert.Equal(HeatStressStatus.NotNeeded, day().Status);
        Assert.Contains(server.State.HeatStressAcknowledgements, i => i.EmployeeId == 4 && i.AcknowledgementDateTime == twoDaysAgo && i.PhotoData.Length > 0);
        Assert.Empty(app.Read().HeatStressAcknowledgements);
        app.Phone.Command("tap Jenny Olson");
        app.Phone.Command("tap Jenny Olson");
        Assert.False(jenny().IsExpanded);
    }

    [Fact]
    public void BackgroundUpload_KeepsAcknowledgementsMarkedWhileTheServerIsDown_AndSendsAndRemovesThemOnceItIsUp()
    {
        using var app = Start();
        using (var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext())
        {
            write.Add(new HeatStressAcknowledgementItem { EmployeeId = 4, PhotoData = [1], SignatureData = [2], Status = HeatStressStatus.Complete });
            write.SaveChanges();
        }
        var submit = typeof(HeatStressSubmissionService).GetMethod("SubmitHeatStressData", BindingFlags.NonPublic | BindingFlags.Static)!;

        ApiSettings.BaseAddress = ServerFixture.DownAddress();
        app.Run(() => (Task)submit.Invoke(null, null));
        using (var read = app.Read())
        {
            Assert.Equal(HeatStressStatus.Unsubmitted, read.HeatStressAcknowledgements.Single().Status);
            Assert.Null(read.CrewMembers.Single(i => i.Id == 4).LastHeatStressAcknowledgement);
        }

        ApiSettings.BaseAddress = server.Address;
        app.Run(() => (Task)submit.Invoke(null, null));
        using (var read = app.Read())
        {
            Assert.Empty(read.HeatStressAcknowledgements);
            Assert.Equal(DateTime.Today, read.CrewMembers.Single(i => i.Id == 4).LastHeatStressAcknowledgement?.Date);
        }
        Assert.Contains(server.State.HeatStressAcknowledgements, i => i.EmployeeId == 4 && i.AcknowledgementDateTime.Date == DateTime.Today);
    }
}
