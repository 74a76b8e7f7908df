/*
 * Reads ScheduleCycle rows for a paged list and for a count, narrowing them by cron text,
 * creation-time window, user and schedule. GetListAsync and GetCountAsync pass identical arguments
 * to ApplyFilter, so the count covers the same rows the list pages over. Only the list sorts and
 * pages. Each filter left null or blank adds no condition.
 */
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.Schedule.ScheduleCycles;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;
using Microsoft.Extensions.DependencyInjection;

namespace Jalrinix.Schedule.ScheduleCycles;

public class EfCoreScheduleCycleRepository : EfCoreRepository<ScheduleDbContext, ScheduleCycle, Guid>, IScheduleCycleRepository
{
    public EfCoreScheduleCycleRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public async Task<List<ScheduleCycle>> GetListAsync(
        string? filterText = null,
        string? cron = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        Guid? scheduleId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, cron, createTimeMin, createTimeMax, userId, scheduleId);
        // A blank sorting falls back to ScheduleCycleConsts' default order, and PageBy applies
        // skipCount before it limits the result to maxResultCount.
        return await query
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleCycleConsts.GetDefaultSorting(false) : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync(cancellationToken);
    }

    public async Task<long> GetCountAsync(
        string? filterText = null,
        string? cron = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        Guid? scheduleId = null,
        CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync();

        // Counting with LongCountAsync returns a long, so a count larger than int.MaxValue does
        // not overflow.
        return await ApplyFilter(query, filterText, cron, createTimeMin, createTimeMax, userId, scheduleId).LongCountAsync(GetCancellationToken(cancellationToken));
    }

    protected virtual IQueryable<ScheduleCycle> ApplyFilter(
        IQueryable<ScheduleCycle> query,
        string? filterText,
        string? cron = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        Guid? userId = null,
        Guid? scheduleId = null)
    {
        // filterText and cron both test Cron for a substring. The time bounds are inclusive at
        // both ends. With createTimeMin at 08:00 and createTimeMax at 09:00, cycles created at
        // exactly 08:00 or exactly 09:00 are kept. A minimum later than the maximum matches
        // nothing. userId and scheduleId are compared only when they have a value.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Cron.Contains(filterText!))
            .WhereIf(!string.IsNullOrWhiteSpace(cron), e => e.Cron.Contains(cron!))
            .WhereIf(createTimeMin.HasValue, e => e.CreateTime >= createTimeMin!.Value)
            .WhereIf(createTimeMax.HasValue, e => e.CreateTime <= createTimeMax!.Value)
            .WhereIf(userId.HasValue, e => e.UserId == userId)
            .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId);
    }
}
