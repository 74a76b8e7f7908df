/*
 * Defines the Entity Framework Core session for the schedule module and exposes DbSets for
 * schedules, work items, their related records and users. The repositories here obtain the context
 * through IDbContextProvider, either as ScheduleDbContext itself or through the IScheduleDbContext
 * interface it implements. Table mappings come from OnModelCreating. That method lets ABP
 * configure its own model first and then applies the ConfigureSchedule extension. Adding a stored
 * entity means adding its DbSet here and its mapping in that extension.
 */
using Jalrinix.AbpExtensions.Users.EntityFrameworkCore;
using Jalrinix.Schedule.BusinessTypeEntities;
using Jalrinix.Schedule.ScheduleBusinesses;
using Jalrinix.Schedule.ScheduleCycles;
using Jalrinix.Schedule.ScheduleFiles;
using Jalrinix.Schedule.ScheduleGenerationInstances;
using Jalrinix.Schedule.ScheduleLabels;
using Jalrinix.Schedule.ScheduleParticipants;
using Jalrinix.Schedule.SchedulePlannings;
using Jalrinix.Schedule.ScheduleRemindConfigs;
using Jalrinix.Schedule.ScheduleReminds;
using Jalrinix.Schedule.Schedules;
using Jalrinix.Schedule.WorkItemBusinesses;
using Jalrinix.Schedule.WorkItemFiles;
using Jalrinix.Schedule.WorkItemLabels;
using Jalrinix.Schedule.WorkItemParticipants;
using Jalrinix.Schedule.WorkItems;
using Jalrinix.Schedule.ScheduleTempUses;
using Jalrinix.Schedule.ScheduleTemps;
using Jalrinix.Schedule.UserBusinessTypes;

using Microsoft.EntityFrameworkCore;

using Jalrinix.AbpExtensions.Users;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Jalrinix.Schedule.EntityFrameworkCore;

/// <summary>
/// ABP resolves the database connection for this context from the connection string named Schedule.
/// </summary>
[ConnectionStringName("Schedule")]
public class ScheduleDbContext : AbpDbContext<ScheduleDbContext>, IScheduleDbContext
{
    /// <summary>
    /// Each DbSet exposes one entity type for querying and saving. The repositories shown read
    /// through GetQueryableAsync rather than through these properties directly.
    /// </summary>
    public DbSet<ScheduleTempUse> ScheduleTempUses { get; set; }
    public DbSet<WorkItemTemp> WorkItemTemps { get; set; }
    public DbSet<ScheduleBusinessTemp> ScheduleBusinessTemps { get; set; }
    public DbSet<ScheduleTemp> ScheduleTemps { get; set; }
    public DbSet<ScheduleBusiness> ScheduleBusinesses { get; set; }
    public DbSet<BusinessTypeEntity> BusinessTypeEntities { get; set; }
    public DbSet<UserBusinessType> UserBusinessTypes { get; set; }
    public DbSet<WorkItemFile> WorkItemFiles { get; set; }
    public DbSet<ScheduleFile> ScheduleFiles { get; set; }
    public DbSet<WorkItemLabel> WorkItemLabels { get; set; }
    public DbSet<WorkItemBusiness> WorkItemBusinesses { get; set; }
    public DbSet<WorkItemParticipant> WorkItemParticipants { get; set; }
    public DbSet<WorkItem> WorkItems { get; set; }
    public DbSet<ScheduleRemind> ScheduleReminds { get; set; }
    public DbSet<ScheduleRemindConfig> ScheduleRemindConfigs { get; set; }
    public DbSet<ScheduleLabel> ScheduleLabels { get; set; }
    public DbSet<SchedulePlanning> SchedulePlannings { get; set; }
    public DbSet<ScheduleParticipant> ScheduleParticipants { get; set; }
    public DbSet<ScheduleEntity> Schedules { get; set; }
    public DbSet<ScheduleGenerationInstance> ScheduleGenerationInstances { get; set; }
    public DbSet<ScheduleCycle> ScheduleCycles { get; set; }
    public DbSet<UserBase> UserBases { get; set; }

    /// <summary>
    /// The options arrive already configured, and the constructor only hands them on to
    /// AbpDbContext.
    /// </summary>
    public ScheduleDbContext(DbContextOptions<ScheduleDbContext> options)
        : base(options)
    {

    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Calling the base first sets up ABP's model configuration before the schedule mappings
        // are layered on top of it.
        base.OnModelCreating(builder);

        /* Configure your own tables/entities inside here */
        builder.ConfigureSchedule(null);
    }
}
