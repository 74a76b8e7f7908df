/*
 * Holds the planned and actual start and end times of a schedule, each nullable, keyed by
 * ScheduleId. ScheduleEntity points at one of these through its SchedulePlanning navigation
 * property. The repository interface adds a Min/Max pair for each of the four times and a lookup
 * by schedule id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.SchedulePlannings;

/// <summary>排程计划时间</summary>
public class SchedulePlanning : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleId { get; set; }

    public DateTime? PlanStartTime { get; set; }

    public DateTime? PlanEndTime { get; set; }

    public DateTime? ActualStartTime { get; set; }

    public DateTime? ActualEndTime { get; set; }
}

public static class SchedulePlanningConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Gives "SchedulePlanning.PlanStartTime asc" or "PlanStartTime asc", ordering plans from
        // the earliest planned start.
        return (withEntityName ? "SchedulePlanning." : string.Empty) + "PlanStartTime asc";
    }
}

public interface ISchedulePlanningRepository : IRepository<SchedulePlanning, Guid>
{
    /// <summary>
    /// Four Min/Max pairs, one per time field, come before sorting and paging; GetCountAsync
    /// repeats them so a count lines up with a page.
    /// </summary>
    Task<List<SchedulePlanning>> GetListAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        DateTime? planStartTimeMin = null,
        DateTime? planStartTimeMax = null,
        DateTime? planEndTimeMin = null,
        DateTime? planEndTimeMax = null,
        DateTime? actualStartTimeMin = null,
        DateTime? actualStartTimeMax = null,
        DateTime? actualEndTimeMin = null,
        DateTime? actualEndTimeMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        DateTime? planStartTimeMin = null,
        DateTime? planStartTimeMax = null,
        DateTime? planEndTimeMin = null,
        DateTime? planEndTimeMax = null,
        DateTime? actualStartTimeMin = null,
        DateTime? actualStartTimeMax = null,
        DateTime? actualEndTimeMin = null,
        DateTime? actualEndTimeMax = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a required scheduleId and returns a nullable result, so callers must handle a schedule
    /// that has no planning row.
    /// </summary>
    Task<SchedulePlanning?> FindByScheduleAsync(
        Guid scheduleId,
        CancellationToken cancellationToken = default);
}
