using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Extensions;
using Cyrodor.Client.Data.Models;
using Xunit;

namespace Cyrodor.Tests.Data;

public class ClientEmployeeTests
{
    [Fact]
    public void LoginLogoutAndJobState_ReturnChangedCopies()
    {
        var employee = new ClientEmployee { Id = 1 };

        var loggedOut = employee.Login().Logout();

        Assert.True(employee.Login().IsLoggedIn);
        Assert.False(loggedOut.IsLoggedIn);
        Assert.NotNull(loggedOut.LoggedOutTime);
        Assert.Equal(EmployeeState.OnJob, employee.UpdateJobState().JobState);
        Assert.Equal(EmployeeState.OffJob, employee.UpdateJobState().UpdateJobState().JobState);
        Assert.False(employee.UpdateJobState().ShouldBeEnabled);
    }

    [Theory]
    [InlineData(0, null, true)]
    [InlineData(0, -1, true)]
    [InlineData(0, 0, false)]
    [InlineData(-1, null, false)]
    [InlineData(null, null, false)]
    public void CanDeductLunch_OnlyWhenAffirmedTodayAndNotYetDeducted(int? affirmedDaysAgo, int? deductedDaysAgo, bool expected)
    {
        var employee = new ClientEmployee
        {
            LastLunchQuestionAffirmative = affirmedDaysAgo is { } a ? DateTime.Now.AddDays(a) : null,
            LastLunchTimeDeduction = deductedDaysAgo is { } d ? DateTime.Now.AddDays(d) : null
        };

        Assert.Equal(expected, employee.CanDeductLunch());
    }

    [Fact]
    public void DateTimeExtensions_CompareWithTheGivenMargin()
    {
        var noon = DateTime.Today.AddHours(12);

        Assert.True(noon.AddMinutes(-30).IsBefore(TimeEnum.Minutes, 30, noon));
        Assert.False(noon.AddMinutes(-29).IsBefore(TimeEnum.Minutes, 30, noon));
        Assert.True(noon.AddHours(1).IsAfter(TimeEnum.Hours, 1, noon));
        Assert.False(noon.AddSeconds(59).IsAfter(TimeEnum.Minutes, 1, noon));
        Assert.True(noon.AddDays(-2).IsBefore(TimeEnum.Days, 2, noon));
        Assert.Throws<ArgumentOutOfRangeException>(() => noon.IsBefore((TimeEnum)9, 1, noon));
        Assert.Equal(1, DateTimeExtensions.FirstDayOfCurrentMonth.Day);
        Assert.Equal(DateTimeExtensions.FirstDayOfCurrentMonth.AddMonths(1).AddDays(-1), DateTimeExtensions.LastDayOfCurrentMonth);
    }
}
