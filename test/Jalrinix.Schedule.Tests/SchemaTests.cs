/*
 * Checks the EF Core model of ScheduleDbContext: which tables it creates in SQLite, and that
 * ConfigureSchedule applies the table prefix and schema a caller sets.
 */
using System.Collections.Generic;
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.Schedule.Schedules;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Jalrinix.Schedule.Tests;

public class SchemaTests : ScheduleDatabase
{
    [Fact]
    public void ScheduleDbContext_creates_every_mapped_table()
    {
        // SqlQueryRaw with a scalar type reads a column named Value, hence the alias; SQLite's own
        // sqlite_ tables are left out.
        var tables = new SortedSet<string>(Db.Database.SqlQueryRaw<string>(
            "SELECT name AS Value FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'"));

        // The users table comes from the user mapping, next to the module's tables; both sides are
        // sorted sets, so creation order does not matter.
        Assert.Equal(new SortedSet<string>
        {
            "BusinessTypeEntities", "JalrizoUsers", "ScheduleBusinesses", "ScheduleBusinessTemps", "ScheduleCycles",
            "ScheduleFiles", "ScheduleGenerationInstances", "ScheduleLabels", "ScheduleParticipants", "SchedulePlannings",
            "ScheduleRemindConfigs", "ScheduleReminds", "Schedules", "ScheduleTemps", "ScheduleTempUses",
            "UserBusinessTypes", "WorkItemBusinesses", "WorkItemFiles", "WorkItemLabels", "WorkItemParticipants",
            "WorkItems", "WorkItemTemps"
        }, tables);
    }

    [Fact]
    public void ConfigureSchedule_takes_the_table_prefix_and_schema_the_caller_gives()
    {
        // A bare ModelBuilder holds only what ConfigureSchedule adds.
        var builder = new ModelBuilder();
        builder.ConfigureSchedule(options =>
        {
            options.TablePrefix = "App";
            options.Schema = "planning";
        });

        var schedules = builder.Model.FindEntityType(typeof(ScheduleEntity))!;
        // The prefix goes in front of the table name: "App" plus "Schedules".
        Assert.Equal("AppSchedules", schedules.GetTableName());
        Assert.Equal("planning", schedules.GetSchema());
    }
}
