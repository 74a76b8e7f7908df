/*
 * Defines the work item entity, its repository contract and a wrapper that carries a work item
 * with its schedule and user. A work item belongs to a schedule by ScheduleId and records
 * completion through IsCompleted and a nullable CompletedTime. The repository offers single and
 * per-schedule lookups with navigation properties, a filtered navigation list, and plain list and
 * count queries.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.AbpExtensions.Users;
using Jalrinix.Schedule.Schedules;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.WorkItems;

/// <summary>工作事项</summary>
public class WorkItem : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string? Description { get; set; }

    public Guid ScheduleId { get; set; }

    public bool IsCompleted { get; set; }

    public DateTime? CompletedTime { get; set; }

    /// <summary>
    /// UserId is a non-nullable Guid, so a work item created without a user, like the disk-space
    /// item Program seeds, holds Guid.Empty.
    /// </summary>
    public Guid UserId { get; set; }

    public DateTime CreateTime { get; set; }

    public string? Imei { get; set; }
}

public static class WorkItemConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // The "WorkItem." prefix matches the WorkItem property of
        // WorkItemWithNavigationProperties, giving "WorkItem.CreateTime desc".
        return (withEntityName ? "WorkItem." : string.Empty) + "CreateTime desc";
    }
}

public interface IWorkItemRepository : IRepository<WorkItem, Guid>
{
    Task<WorkItemWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The id parameter is given a schedule's Id; Program passes review.Id here.
    /// </summary>
    Task<List<WorkItemWithNavigationProperties>> GetListWithNavigationPropertiesByScheduleIdAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike GetListAsync and GetCountAsync, this navigation list takes no imei filter.
    /// </summary>
    Task<List<WorkItemWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? scheduleId = null,
        bool? isCompleted = null,
        DateTime? completedTimeMin = null,
        DateTime? completedTimeMax = null,
        Guid? userId = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<List<WorkItem>> GetListAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? scheduleId = null,
        bool? isCompleted = null,
        DateTime? completedTimeMin = null,
        DateTime? completedTimeMax = null,
        Guid? userId = null,
        string imei = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? scheduleId = null,
        bool? isCompleted = null,
        DateTime? completedTimeMin = null,
        DateTime? completedTimeMax = null,
        Guid? userId = null,
        string imei = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// Holds one query row: the work item plus its schedule and user.
/// </summary>
public class WorkItemWithNavigationProperties
{
    public WorkItem WorkItem { get; set; }

    public ScheduleEntity Schedule { get; set; }

    /// <summary>
    /// Typed as UserBase, the same class Program seeds as alice and bob.
    /// </summary>
    public UserBase User { get; set; }
}
