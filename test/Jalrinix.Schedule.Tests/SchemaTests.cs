using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Jalrinix.Schedule.Tests;

public class SchemaTests : ScheduleDatabase
{
    [Fact]
    public void ScheduleDbContext_creates_every_mapped_table()
    {
        var tables = new SortedSet<string>(Db.Database.SqlQueryRaw<string>(
            "SELECT name AS Value FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'"));

        Assert.Equal(new SortedSet<string>
        {
            "BusinessTypeEntities", "JalrizoUsers", "ScheduleBusinesses", "ScheduleBusinessTemps", "ScheduleCycles",
            "ScheduleFiles", "ScheduleGenerationInstances", "ScheduleLabels", "ScheduleParticipants", "SchedulePlannings",
            "ScheduleRemindConfigs", "ScheduleReminds", "Schedules", "ScheduleTemps", "ScheduleTempUses",
            "UserBusinessTypes", "WorkItemBusinesses", "WorkItemFiles", "WorkItemLabels", "WorkItemParticipants",
            "WorkItems", "WorkItemTemps"
        }, tables);
    }
}
