/*
 * Stores a cron text for a schedule together with its creation time and an optional user id. The
 * static helper gives the default sort text, and the repository interface takes filters for cron,
 * a creation-time range, user and schedule.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleCycles;

/// <summary>排程周期</summary>
public class ScheduleCycle : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public string Cron { get; set; }

    public DateTime CreateTime { get; set; }

    public Guid? UserId { get; set; }

    public Guid ScheduleId { get; set; }
}

public static class ScheduleCycleConsts
{
    /// <summary>
    /// Sorting by CreateTime desc asks for the newest cycle first; with withEntityName true the
    /// text becomes "ScheduleCycle.CreateTime desc".
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleCycle." : string.Empty) + "CreateTime desc";
    }
}

public interface IScheduleCycleRepository : IRepository<ScheduleCycle, Guid>
{
    Task<List<ScheduleCycle>> GetListAsync(
        string? filterText = null,
        string? cron = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        Guid? scheduleId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Repeats the filters of GetListAsync without sorting or paging, so a total can be asked for
    /// with the same arguments as a page.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? cron = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        Guid? scheduleId = null,
        CancellationToken cancellationToken = default);
}
