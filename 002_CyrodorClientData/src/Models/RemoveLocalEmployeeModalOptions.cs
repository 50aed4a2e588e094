/*
 * Positional record whose client employee parameter seeds a read-only field exposed through an
 * init-only property.
 */
namespace Cyrodor.Client.Data.Models;

public record RemoveLocalEmployeeModalOptions(ClientEmployee Employee)
{
    readonly ClientEmployee employee = Employee;
    public ClientEmployee Employee
    {
        get => employee;
        init => employee = value;
    }
}
