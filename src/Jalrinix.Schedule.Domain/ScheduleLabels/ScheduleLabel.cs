/*
 * Tags a schedule with a text label and pairs the entity with a default-sort helper and a
 * repository interface that pages and counts by schedule and label.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleLabels;

/// <summary>排程标签</summary>
public class ScheduleLabel : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleId { get; set; }

    public string Label { get; set; }
}

public static class ScheduleLabelConsts
{
    /// <summary>
    /// Labels sort in ascending order by default: "ScheduleLabel.Label asc" with the entity prefix,
    /// "Label asc" without.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleLabel." : string.Empty) + "Label asc";
    }
}

public interface IScheduleLabelRepository : IRepository<ScheduleLabel, Guid>
{
    Task<List<ScheduleLabel>> GetListAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        string? label = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as GetListAsync, so a count can match the listed pages.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        string? label = null,
        CancellationToken cancellationToken = default);
}
