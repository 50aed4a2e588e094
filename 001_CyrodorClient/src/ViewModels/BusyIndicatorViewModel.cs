/*
 * Holds the text shown with a busy indicator; it raises no change notifications.
 */
namespace Cyrodor.Client.ViewModels;

public class BusyIndicatorViewModel
{
    public string? BusyText { get; set; }
}
