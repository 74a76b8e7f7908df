/*
 * Each row holds a reminder time for a user, the Id of a remind config and three int codes, Type,
 * Status and Result. The repository interface filters by config, user, a RemindTime range and a
 * Min/Max pair for each int code.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleReminds;

/// <summary>排程提醒实例</summary>
public class ScheduleRemind : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid RemindConfigId { get; set; }

    public DateTime RemindTime { get; set; }

    /// <summary>
    /// Type, Status and Result are plain ints with no enum, so their filters and any sorting
    /// compare raw numbers.
    /// </summary>
    public int Type { get; set; }

    public Guid UserId { get; set; }

    public int Status { get; set; }

    public int Result { get; set; }
}

public static class ScheduleRemindConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Gives "ScheduleRemind.RemindTime desc" or "RemindTime desc", latest reminder time first.
        return (withEntityName ? "ScheduleRemind." : string.Empty) + "RemindTime desc";
    }
}

public interface IScheduleRemindRepository : IRepository<ScheduleRemind, Guid>
{
    Task<List<ScheduleRemind>> GetListAsync(
        string filterText = null,
        Guid? remindConfigId = null,
        DateTime? remindTimeMin = null,
        DateTime? remindTimeMax = null,
        int? typeMin = null,
        int? typeMax = null,
        Guid? userId = null,
        int? statusMin = null,
        int? statusMax = null,
        int? resultMin = null,
        int? resultMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Mirrors the eleven filters of GetListAsync, so a count lines up with a page.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
        Guid? remindConfigId = null,
        DateTime? remindTimeMin = null,
        DateTime? remindTimeMax = null,
        int? typeMin = null,
        int? typeMax = null,
        Guid? userId = null,
        int? statusMin = null,
        int? statusMax = null,
        int? resultMin = null,
        int? resultMax = null,
        CancellationToken cancellationToken = default);
}
