/*
 * Tags a work item with a text label and adds a default-sort helper and a repository interface
 * that pages and counts by work item and label.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.WorkItemLabels;

/// <summary>工作事项标签</summary>
public class WorkItemLabel : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid WorkItemId { get; set; }

    public string Label { get; set; }
}

public static class WorkItemLabelConsts
{
    /// <summary>
    /// Gives "WorkItemLabel.Label asc" or "Label asc", ascending by label text.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "WorkItemLabel." : string.Empty) + "Label asc";
    }
}

public interface IWorkItemLabelRepository : IRepository<WorkItemLabel, Guid>
{
    /// <summary>
    /// Without maxResultCount and skipCount the call asks for every match, starting at the first.
    /// </summary>
    Task<List<WorkItemLabel>> GetListAsync(
        string filterText = null,
        Guid? workItemId = null,
        string label = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        Guid? workItemId = null,
        string label = null,
        CancellationToken cancellationToken = default);
}
