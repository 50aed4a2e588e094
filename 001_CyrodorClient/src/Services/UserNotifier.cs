/*
 * Shows messages to the user, translating the keys first: alerts open as a dialog on the current
 * main page, and toasts appear for the long duration.
 */
using Microsoft.Maui.Controls;
using Cyrodor.Domain.Interfaces;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;

namespace Cyrodor.Client.Services;

public class UserNotifier : IUserNotifier
{
    public Task ShowAlertAsync(string title, string message, string cancel)
    {
        // With no current application or main page, nothing is shown and a completed task is
        // returned. The cancel text is passed on untranslated.
        return Microsoft.Maui.Controls.Application.Current?.MainPage?.DisplayAlert(
            TranslateHelper.Translate(title),
            TranslateHelper.Translate(message),
            cancel) ?? Task.CompletedTask;
    }
    
    public Task ShowToastAsync(string message)
    {
        var toast = Toast.Make(TranslateHelper.Translate(message), duration: ToastDuration.Long);
        return toast.Show();
    }
}
