/*
 * Pairs a user id with a work item id, one participant per row, with a default-sort helper and a
 * repository interface for filtered paging and counting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.WorkItemParticipants;

/// <summary>工作项参与人</summary>
public class WorkItemParticipant : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid WorkItemId { get; set; }

    public Guid UserId { get; set; }
}

public static class WorkItemParticipantConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Returns "WorkItemParticipant.WorkItemId asc" or "WorkItemId asc", keeping the
        // participants of one work item next to each other.
        return (withEntityName ? "WorkItemParticipant." : string.Empty) + "WorkItemId asc";
    }
}

public interface IWorkItemParticipantRepository : IRepository<WorkItemParticipant, Guid>
{
    Task<List<WorkItemParticipant>> GetListAsync(
        string filterText = null,
        Guid? workItemId = null,
        Guid? userId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the work item and user filters of the list without sorting or paging, so the count can
    /// back a page.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
        Guid? workItemId = null,
        Guid? userId = null,
        CancellationToken cancellationToken = default);
}
