namespace Cyrodor.Domain.Interfaces;

public interface IUserNotifier
{
    Task ShowToastAsync(string message);

    Task ShowAlertAsync(string title, string message, string cancel);
}
