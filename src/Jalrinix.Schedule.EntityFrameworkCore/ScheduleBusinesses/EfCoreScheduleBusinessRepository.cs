/*
 * Reads ScheduleBusiness rows for a paged list and for a count. GetListAsync and GetCountAsync
 * both build their query through the shared ApplyFilter with the same arguments, so a page and its
 * total are filtered by the same rules. Only the list adds dynamic sorting and paging. A filter
 * left null or blank adds no condition rather than matching nothing.
 */
using Jalrinix.Schedule.BusinessTypeEntities;
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.Schedule.ScheduleBusinesses;
using Jalrinix.Schedule.WorkItemBusinesses;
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

namespace Jalrinix.Schedule.ScheduleBusinesses;

public class EfCoreScheduleBusinessRepository : EfCoreRepository<ScheduleDbContext, ScheduleBusiness, Guid>, IScheduleBusinessRepository
{
    public EfCoreScheduleBusinessRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public async Task<List<ScheduleBusiness>> GetListAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        string? businessType = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, scheduleId, businessType);
        // Sorting is a dynamic LINQ string, and a blank one falls back to the entity's default
        // order. PageBy skips and then takes, so skipCount 20 with maxResultCount 10 returns
        // matches 21 to 30, and the int.MaxValue default returns every match.
        return await query
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleBusinessConsts.GetDefaultSorting(false) : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync(cancellationToken);
    }

    public async Task<long> GetCountAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        string? businessType = null,
        CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync();

        // GetCancellationToken lets a default token fall back to the ambient one that ABP
        // provides.
        return await ApplyFilter(query, filterText, scheduleId, businessType).LongCountAsync(GetCancellationToken(cancellationToken));
    }

    protected virtual IQueryable<ScheduleBusiness> ApplyFilter(
        IQueryable<ScheduleBusiness> query,
        string? filterText,
        Guid? scheduleId = null,
        string? businessType = null)
    {
        // Both filterText and businessType test BusinessType for a substring, so when both are
        // given a row must contain both. scheduleId is compared only when it has a value.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.BusinessType.Contains(filterText!))
            .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
            .WhereIf(!string.IsNullOrWhiteSpace(businessType), e => e.BusinessType.Contains(businessType!));
    }
}
