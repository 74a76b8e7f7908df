/*
 * Stores a reminder rule text for a schedule, optionally per user, with its creation time. The
 * repository interface offers filtered paging and counting plus two lookups keyed by a schedule id
 * and an optional user id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleRemindConfigs;

/// <summary>排程提醒配置</summary>
public class ScheduleRemindConfig : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleId { get; set; }

    public string RemindRule { get; set; }

    public DateTime CreateTime { get; set; }

    public Guid? UserId { get; set; }
}

public static class ScheduleRemindConfigConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Newest first: "ScheduleRemindConfig.CreateTime desc" with the prefix, "CreateTime desc"
        // without.
        return (withEntityName ? "ScheduleRemindConfig." : string.Empty) + "CreateTime desc";
    }
}

public interface IScheduleRemindConfigRepository : IRepository<ScheduleRemindConfig, Guid>
{
    /// <summary>
    /// The filters cover every entity field, with CreateTime given as a Min/Max pair, and
    /// GetCountAsync takes the same ones without sorting and paging.
    /// </summary>
    Task<List<ScheduleRemindConfig>> GetListAsync(
        string filterText = null,
        Guid? scheduleId = null,
        string remindRule = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        Guid? scheduleId = null,
        string remindRule = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a single config for a schedule and an optional user; Program passes both ids and
    /// reads RemindRule from the result straight away.
    /// </summary>
    Task<ScheduleRemindConfig> FindAsync(
        Guid scheduleId,
        Guid? userId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same schedule and optional user arguments as FindAsync but returns a list.
    /// </summary>
    Task<List<ScheduleRemindConfig>> GetListByScheduleAsync(
        Guid scheduleId,
        Guid? userId = null,
        CancellationToken cancellationToken = default);
}
