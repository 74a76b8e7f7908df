/*
 * Keeps the table prefix and schema as static, process-wide settings.
 */
namespace Jalrinix.Schedule;

public static class ScheduleDbProperties
{
    public static string DbTablePrefix { get; set; } = string.Empty;

    public static string? DbSchema { get; set; }
}
