/*
 * Links a schedule to a business record by ScheduleId, a business type string and an optional
 * business id and name. A static helper supplies the default sort text, and the repository
 * interface adds filtered paging and counting on top of the generic ABP repository.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleBusinesses;

/// <summary>排程业务</summary>
public class ScheduleBusiness : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleId { get; set; }

    public string BusinessType { get; set; }

    public Guid? BusinessId { get; set; }

    public string? BusinessName { get; set; }
}

public static class ScheduleBusinessConsts
{
    /// <summary>
    /// With withEntityName true this returns "ScheduleBusiness.BusinessType asc", otherwise
    /// "BusinessType asc".
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleBusiness." : string.Empty) + "BusinessType asc";
    }
}

public interface IScheduleBusinessRepository : IRepository<ScheduleBusiness, Guid>
{
    Task<List<ScheduleBusiness>> GetListAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        string? businessType = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        string? businessType = null,
        CancellationToken cancellationToken = default);
}
