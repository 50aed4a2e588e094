/*
 * Holds DateTime helpers: two checks of whether a time lies at least a given offset before or
 * after another time, plus first and last days of the current month.
 */
using Cyrodor.Client.Data.Enums;

namespace Cyrodor.Client.Data.Extensions
{
  public static class DateTimeExtensions
  {
    public static bool IsBefore(this DateTime referenceTime, TimeEnum timeUnit, int amount, DateTime compareTo)
    {
      // Builds the offset from amount; any unit other than the four listed throws
      // ArgumentOutOfRangeException.
      TimeSpan timeSpan = timeUnit switch
      {
        TimeEnum.Seconds => TimeSpan.FromSeconds(amount),
        TimeEnum.Minutes => TimeSpan.FromMinutes(amount),
        TimeEnum.Hours => TimeSpan.FromHours(amount),
        TimeEnum.Days => TimeSpan.FromDays(amount),
        _ => throw new ArgumentOutOfRangeException(nameof(timeUnit), $"Unsupported time unit: {timeUnit}")
      };

      // The bound is inclusive: with compareTo at 12:00 and 30 minutes, 11:30 returns true and
      // 11:31 returns false.
      return referenceTime <= compareTo - timeSpan;
    }

    public static bool IsAfter(this DateTime referenceTime, TimeEnum timeUnit, int amount, DateTime compareTo)
    {
      TimeSpan timeSpan = timeUnit switch
      {
        TimeEnum.Seconds => TimeSpan.FromSeconds(amount),
        TimeEnum.Minutes => TimeSpan.FromMinutes(amount),
        TimeEnum.Hours => TimeSpan.FromHours(amount),
        TimeEnum.Days => TimeSpan.FromDays(amount),
        _ => throw new ArgumentOutOfRangeException(nameof(timeUnit), $"Unsupported time unit: {timeUnit}")
      };

      // Also inclusive: with compareTo at 12:00 and 2 hours, 14:00 returns true and 13:59 returns
      // false.
      return referenceTime >= compareTo + timeSpan;
    }

    public static DateTime FirstDayOfCurrentMonth => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

    // Get the last day of the current month
    public static DateTime LastDayOfCurrentMonth
    {
      get
      {
        // Stepping back one day from the next month's first day gives the right last day for 28-
        // to 31-day months, at midnight.
        DateTime firstDayOfNextMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
        return firstDayOfNextMonth.AddDays(-1);
      }
    }
  }
}
