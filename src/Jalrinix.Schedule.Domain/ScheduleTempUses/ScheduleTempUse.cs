/*
 * Ties a schedule template id, a schedule id and a user id together in one row, with a
 * default-sort helper and a repository interface that filters on all three ids.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleTempUses;

/// <summary>排程模板使用</summary>
public class ScheduleTempUse : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleTempId { get; set; }

    public Guid ScheduleId { get; set; }

    public Guid UserId { get; set; }
}

public static class ScheduleTempUseConsts
{
    /// <summary>
    /// Returns "ScheduleTempUse.ScheduleTempId asc" or "ScheduleTempId asc", keeping the rows of
    /// one template together.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleTempUse." : string.Empty) + "ScheduleTempId asc";
    }
}

public interface IScheduleTempUseRepository : IRepository<ScheduleTempUse, Guid>
{
    /// <summary>
    /// Each id filter is nullable even though the entity's ids are not, so any of them may be
    /// omitted.
    /// </summary>
    Task<List<ScheduleTempUse>> GetListAsync(
        string filterText = null,
        Guid? scheduleTempId = null,
        Guid? scheduleId = null,
        Guid? userId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        Guid? scheduleTempId = null,
        Guid? scheduleId = null,
        Guid? userId = null,
        CancellationToken cancellationToken = default);
}
