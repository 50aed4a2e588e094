using System.Text.Json;
using CommunityToolkit.Maui.Core;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Platforms.Android.Services;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using Cyrodor.Client.Services;

namespace Cyrodor.Client
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();

            // The API's and the weather service's addresses ship with the app (appsettings.json).
            using (var stream = typeof(MauiProgram).Assembly.GetManifestResourceStream("Cyrodor.Client.appsettings.json"))
            {
                var settings = JsonSerializer.Deserialize<Dictionary<string, string>>(stream!)!;
                ApiSettings.BaseAddress = settings[nameof(ApiSettings.BaseAddress)];
                ApiSettings.WeatherAddress = settings[nameof(ApiSettings.WeatherAddress)];
            }

            var databasePath = Path.Combine(FileSystem.Current.AppDataDirectory, "CyrodorLocalDb.db3");
            builder.Services.AddDbContextFactory<CyrodorReadContext>(options => options.UseSqlite($"Data Source={databasePath}"));
            builder.Services.AddDbContextFactory<CyrodorWriteContext>(options => options.UseSqlite($"Data Source={databasePath}"));

            builder.Services.AddSingleton<ApiEmployeeService>();
            builder.Services.AddSingleton<ApiHeatStressAcknowledgementService>();
            builder.Services.AddSingleton<ApiJobEntryService>();
            builder.Services.AddSingleton<ApiJobSubmissionService>();
            builder.Services.AddSingleton<ApiJobTypeService>();
            builder.Services.AddSingleton<ApiLocationBasedConfigService>();
            builder.Services.AddSingleton<ApiLocationTrackingService>();
            builder.Services.AddSingleton<ApiPushNotificationService>();
            builder.Services.AddSingleton<ApiSystemConfigService>();
            builder.Services.AddSingleton<ApiUserSettingsService>();
            builder.Services.AddSingleton<ApiVersionService>();
            builder.Services.AddSingleton<ApiWeatherService>();

            builder.Services.AddSingleton<ITelemetryData, TelemetryData>();
            builder.Services.AddSingleton(provider =>
            {
                var configuration = new TelemetryConfiguration();
                configuration.TelemetryInitializers.Add(new EmployeeTelemetryInitializer(provider.GetRequiredService<ITelemetryData>()));
                return configuration;
            });
            builder.Services.AddSingleton<GetEmployeesNeedingHeatStressService>();
            builder.Services.AddSingleton<IForegroundServiceHandler, ForegroundServiceHandler>();
            builder.Services.AddSingleton<IClearCacheServiceHandler, ClearCacheServiceHandler>();
            builder.Services.AddSingleton<ICameraProvider, CameraProvider>();

            builder.Services.AddSingleton<PageFactory>();
            builder.Services.AddSingleton<IPageFactory, AddCommentPageFactory>();
            builder.Services.AddSingleton<IPageFactory, AddCrewMemberPageFactory>();
            builder.Services.AddSingleton<IPageFactory, AddCrewModalFactory>();
            builder.Services.AddSingleton<IPageFactory, DispatchFilterPageFactory>();
            builder.Services.AddSingleton<IPageFactory, FullAcknowledgementModalPageFactory>();
            builder.Services.AddSingleton<IPageFactory, HeatStressAcknowledgementPageFactory>();
            builder.Services.AddSingleton<IPageFactory, JobQuestionModalPageFactory>();
            builder.Services.AddSingleton<IPageFactory, JobStartTabPageFactory>();
            builder.Services.AddSingleton<IPageFactory, JobStopPageFactory>();
            builder.Services.AddSingleton<IPageFactory, LoginPageFactory>();
            builder.Services.AddSingleton<IPageFactory, MainPageFactory>();
            builder.Services.AddSingleton<IPageFactory, ManageCrewPageFactory>();
            builder.Services.AddSingleton<IPageFactory, ManageHeatStressPageFactory>();
            builder.Services.AddSingleton<IPageFactory, ManageJobPageFactory>();
            builder.Services.AddSingleton<IPageFactory, MaterialPageFactory>();
            builder.Services.AddSingleton<IPageFactory, QueuedWorkOrdersPageFactory>();
            builder.Services.AddSingleton<IPageFactory, RemoveCrewModalFactory>();
            builder.Services.AddSingleton<IPageFactory, RemoveLocalEmployeeModalFactory>();
            builder.Services.AddSingleton<IPageFactory, SettingsPageFactory>();
            builder.Services.AddSingleton<IPageFactory, StartTimeAdjustmentPageFactory>();
            builder.Services.AddSingleton<IPageFactory, TimeReportPageFactory>();
            builder.Services.AddSingleton<IPageFactory, UpdateJobStatusConfirmModalFactory>();
            builder.Services.AddSingleton<IPageFactory, VersionMismatchPageFactory>();

            builder.Services.AddSingleton<ViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, AddCommentViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, AddCrewMemberViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, AddCrewModalViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, DispatchFilterViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, FullAcknowledgementModalViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, HeatStressAcknowledgementViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, JobQuestionModalViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, JobStartViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, JobStopViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, LoginViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, MainPageViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, ManageCrewViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, ManageHeatStressViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, ManageJobViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, MaterialViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, QueuedWorkOrdersViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, RemoveCrewModalViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, RemoveLocalEmployeeModalViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, SettingsViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, StartTimeAdjustmentViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, TimeReportViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, UpdateJobStatusConfirmModalViewModelFactory>();
            builder.Services.AddSingleton<IViewModelFactory, VersionMismatchViewModelFactory>();

            return builder.Build();
        }
    }
}
