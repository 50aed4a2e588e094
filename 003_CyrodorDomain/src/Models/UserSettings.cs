/*
 * Keeps one employee's settings: the current login version code and name, a location-tracking flag
 * and a show-all-crew flag, all init-only.
 */
namespace Cyrodor.Domain.Models
{
    public record UserSettings
    {
        public int Id { get; init; }
        public int EmployeeId { get; init; }
        public int CurrentLoginVersionCode { get; init; }
        public string CurrentLoginVersionName { get; init; }
        public bool IsAllowingLocationTracking { get; init; }
        public bool DisplayAllCrew { get; init; }

        public UserSettings()
        {
            CurrentLoginVersionName = string.Empty;
        }
    }
}
