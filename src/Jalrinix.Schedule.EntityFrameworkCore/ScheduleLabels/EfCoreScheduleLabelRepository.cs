/*
 * Reads schedule labels through Entity Framework Core for paged listings. GetListAsync and
 * GetCountAsync share ApplyFilter, so a total count always matches the set a page is cut from.
 * Only the list sorts and pages, and the text filters are substring matches on Label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Jalrinix.Schedule.EntityFrameworkCore;

namespace Jalrinix.Schedule.ScheduleLabels
{
    public class EfCoreScheduleLabelRepository : EfCoreRepository<ScheduleDbContext, ScheduleLabel, Guid>, IScheduleLabelRepository
    {
        public EfCoreScheduleLabelRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public async Task<List<ScheduleLabel>> GetListAsync(
            string? filterText = null,
            Guid? scheduleId = null,
            string? label = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, scheduleId, label);
            // Dynamic sort string; a null or blank value falls back to the default from the
            // constants class.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleLabelConsts.GetDefaultSorting(false) : sorting);
            // Skip then take: skip 40 with max 20 returns matches 41 to 60.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string? filterText = null,
            Guid? scheduleId = null,
            string? label = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, scheduleId, label);
            // Same filter as the list, without ordering or paging, so the count covers all pages.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<ScheduleLabel> ApplyFilter(
            IQueryable<ScheduleLabel> query,
            string? filterText,
            Guid? scheduleId = null,
            string? label = null)
        {
            // filterText and label both test Label with Contains and are joined with AND. For
            // example, filterText "dev" with label "ops" keeps "devops" but drops "dev". A null or
            // whitespace-only string adds no condition, which is why the null-forgiving ! inside
            // the lambdas holds. Case sensitivity follows the database collation.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Label.Contains(filterText!))
                    .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
                    .WhereIf(!string.IsNullOrWhiteSpace(label), e => e.Label.Contains(label!));
        }
    }
}
