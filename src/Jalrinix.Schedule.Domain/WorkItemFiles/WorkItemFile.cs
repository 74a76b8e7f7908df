/*
 * Attaches a file token to a work item, as ScheduleFile does for schedules, with a sort helper and
 * a paging and counting repository interface.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.WorkItemFiles;

/// <summary>工作事项文件</summary>
public class WorkItemFile : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid WorkItemId { get; set; }

    public Guid FileToken { get; set; }
}

public static class WorkItemFileConsts
{
    /// <summary>
    /// Yields "WorkItemFile.WorkItemId asc" or "WorkItemId asc", so files of one work item stay
    /// together.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "WorkItemFile." : string.Empty) + "WorkItemId asc";
    }
}

public interface IWorkItemFileRepository : IRepository<WorkItemFile, Guid>
{
    Task<List<WorkItemFile>> GetListAsync(
        string? filterText = null,
        Guid? workItemId = null,
        Guid? fileToken = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Uses the list filters minus sorting and paging, so totals match the listed pages.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? workItemId = null,
        Guid? fileToken = null,
        CancellationToken cancellationToken = default);
}
