/*
 * Each row ties a schedule id to a schedule cycle id and records a creation time. The sort helper
 * orders newest first, and the repository interface takes both ids and a creation-time Min/Max
 * pair as filters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleGenerationInstances;

/// <summary>排程生成实例</summary>
public class ScheduleGenerationInstance : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleId { get; set; }

    public Guid ScheduleCycleId { get; set; }

    public DateTime CreateTime { get; set; }
}

public static class ScheduleGenerationInstanceConsts
{
    /// <summary>
    /// Yields "ScheduleGenerationInstance.CreateTime desc" with withEntityName true and "CreateTime
    /// desc" without it.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleGenerationInstance." : string.Empty) + "CreateTime desc";
    }
}

public interface IScheduleGenerationInstanceRepository : IRepository<ScheduleGenerationInstance, Guid>
{
    /// <summary>
    /// Both id filters are nullable while the entity's ids are not, so either one can be left out
    /// of a call, and GetCountAsync takes the same set minus sorting and paging.
    /// </summary>
    Task<List<ScheduleGenerationInstance>> GetListAsync(
        string filterText = null,
        Guid? scheduleId = null,
        Guid? scheduleCycleId = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        Guid? scheduleId = null,
        Guid? scheduleCycleId = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        CancellationToken cancellationToken = default);
}
