/*
 * Reads ScheduleFile rows for a paged list and for a count, narrowing them by schedule and by file
 * token. GetListAsync and GetCountAsync share ApplyFilter with the same arguments, so the count
 * covers the same rows the list pages through. Only the list sorts and pages. A null filter value
 * adds no condition.
 */
using Jalrinix.Schedule.EntityFrameworkCore;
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

namespace Jalrinix.Schedule.ScheduleFiles;

public class EfCoreScheduleFileRepository : EfCoreRepository<ScheduleDbContext, ScheduleFile, Guid>, IScheduleFileRepository
{
    public EfCoreScheduleFileRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public async Task<List<ScheduleFile>> GetListAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        Guid? fileToken = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, scheduleId, fileToken);
        // A blank sorting uses ScheduleFileConsts' default order. With skipCount 0 and the default
        // maxResultCount, every match comes back in one list.
        return await query
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleFileConsts.GetDefaultSorting(false) : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync(cancellationToken);
    }

    public async Task<long> GetCountAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        Guid? fileToken = null,
        CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync();

        // The count ignores sorting and paging, so it reports the total number of matches rather
        // than the size of one page.
        return await ApplyFilter(query, filterText, scheduleId, fileToken).LongCountAsync(GetCancellationToken(cancellationToken));
    }

    protected virtual IQueryable<ScheduleFile> ApplyFilter(
        IQueryable<ScheduleFile> query,
        string? filterText,
        Guid? scheduleId = null,
        Guid? fileToken = null)
    {
        // scheduleId and fileToken are exact Guid matches that apply only when a value is given.
        // Passing both returns files of that schedule that also carry that token.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
            .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
            .WhereIf(fileToken.HasValue, e => e.FileToken == fileToken);
    }
}
