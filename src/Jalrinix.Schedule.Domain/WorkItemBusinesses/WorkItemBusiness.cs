/*
 * Links a work item id to a business type string, an optional business id and an optional business
 * exec id. A sort helper and a repository interface with filtered paging and counting sit beside
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.WorkItemBusinesses;

/// <summary>工作项关联业务</summary>
public class WorkItemBusiness : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid WorkItemId { get; set; }

    public string BusinessType { get; set; }

    public Guid? BusinessId { get; set; }

    public Guid? BusinessExecId { get; set; }
}

public static class WorkItemBusinessConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Returns "WorkItemBusiness.BusinessType asc" or "BusinessType asc", the same ordering
        // ScheduleBusiness uses.
        return (withEntityName ? "WorkItemBusiness." : string.Empty) + "BusinessType asc";
    }
}

public interface IWorkItemBusinessRepository : IRepository<WorkItemBusiness, Guid>
{
    /// <summary>
    /// BusinessExecId is a field of the entity, but no filter parameter here covers it.
    /// </summary>
    Task<List<WorkItemBusiness>> GetListAsync(
        string filterText = null,
        Guid? workItemId = null,
        string businessType = null,
        Guid? businessId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        Guid? workItemId = null,
        string businessType = null,
        Guid? businessId = null,
        CancellationToken cancellationToken = default);
}
