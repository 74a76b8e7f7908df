/*
 * Carries a table name prefix and an optional schema, both set by the constructor and replaceable
 * later through public setters.
 */
namespace Jalrinix.Schedule.EntityFrameworkCore;

public class ScheduleModelBuilderConfigurationOptions
{
    public string TablePrefix { get; set; }

    public string? Schema { get; set; }

    public ScheduleModelBuilderConfigurationOptions(string tablePrefix, string? schema)
    {
        TablePrefix = tablePrefix;
        Schema = schema;
    }
}
