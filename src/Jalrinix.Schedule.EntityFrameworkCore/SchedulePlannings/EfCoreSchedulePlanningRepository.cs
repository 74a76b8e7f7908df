/*
 * Reads schedule plannings through Entity Framework Core. GetListAsync and GetCountAsync share
 * ApplyFilter, so a page and its total are drawn from the same set. The filter offers an inclusive
 * min/max pair for each of four times: planned start, planned end, actual start and actual end.
 * FindByScheduleAsync looks up a planning by its schedule alone.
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

namespace Jalrinix.Schedule.SchedulePlannings
{
    public class EfCoreSchedulePlanningRepository : EfCoreRepository<ScheduleDbContext, SchedulePlanning, Guid>, ISchedulePlanningRepository
    {
        public EfCoreSchedulePlanningRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Builds the filtered query, orders it by a dynamic sort string, then skips and takes.
        /// With no arguments, every planning is returned in default order.
        /// </summary>
        public async Task<List<SchedulePlanning>> GetListAsync(
            string? filterText = null,
            Guid? scheduleId = null,
            DateTime? planStartTimeMin = null,
            DateTime? planStartTimeMax = null,
            DateTime? planEndTimeMin = null,
            DateTime? planEndTimeMax = null,
            DateTime? actualStartTimeMin = null,
            DateTime? actualStartTimeMax = null,
            DateTime? actualEndTimeMin = null,
            DateTime? actualEndTimeMax = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(
                await GetQueryableAsync(),
                filterText,
                scheduleId,
                planStartTimeMin,
                planStartTimeMax,
                planEndTimeMin,
                planEndTimeMax,
                actualStartTimeMin,
                actualStartTimeMax,
                actualEndTimeMin,
                actualEndTimeMax);
            // A null or blank sorting value uses the default from the constants class. Otherwise
            // System.Linq.Dynamic.Core parses the string, so unknown property names fail when the
            // query is built.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? SchedulePlanningConsts.GetDefaultSorting(false) : sorting);
            // Skip then take: skip 0 with max 25 returns the first 25 matches.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string? filterText = null,
            Guid? scheduleId = null,
            DateTime? planStartTimeMin = null,
            DateTime? planStartTimeMax = null,
            DateTime? planEndTimeMin = null,
            DateTime? planEndTimeMax = null,
            DateTime? actualStartTimeMin = null,
            DateTime? actualStartTimeMax = null,
            DateTime? actualEndTimeMin = null,
            DateTime? actualEndTimeMax = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(
                await GetQueryableAsync(),
                filterText,
                scheduleId,
                planStartTimeMin,
                planStartTimeMax,
                planEndTimeMin,
                planEndTimeMax,
                actualStartTimeMin,
                actualStartTimeMax,
                actualEndTimeMin,
                actualEndTimeMax);
            // Same filtered query without ordering or paging, so the count spans every page.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Virtual, so a subclass can extend the conditions. The four time pairs are independent of
        /// one another.
        /// </summary>
        protected virtual IQueryable<SchedulePlanning> ApplyFilter(
            IQueryable<SchedulePlanning> query,
            string? filterText,
            Guid? scheduleId = null,
            DateTime? planStartTimeMin = null,
            DateTime? planStartTimeMax = null,
            DateTime? planEndTimeMin = null,
            DateTime? planEndTimeMax = null,
            DateTime? actualStartTimeMin = null,
            DateTime? actualStartTimeMax = null,
            DateTime? actualEndTimeMin = null,
            DateTime? actualEndTimeMax = null)
        {
            // A row must satisfy every supplied bound, and each bound is inclusive.
            // planStartTimeMin alone keeps plans starting at or after it. Adding actualEndTimeMax
            // also requires the plan to have actually ended by that time. A min later than its own
            // max leaves nothing. Each lambda is added only when its HasValue test is true, which
            // is why the ! on .Value holds.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                    .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
                    .WhereIf(planStartTimeMin.HasValue, e => e.PlanStartTime >= planStartTimeMin!.Value)
                    .WhereIf(planStartTimeMax.HasValue, e => e.PlanStartTime <= planStartTimeMax!.Value)
                    .WhereIf(planEndTimeMin.HasValue, e => e.PlanEndTime >= planEndTimeMin!.Value)
                    .WhereIf(planEndTimeMax.HasValue, e => e.PlanEndTime <= planEndTimeMax!.Value)
                    .WhereIf(actualStartTimeMin.HasValue, e => e.ActualStartTime >= actualStartTimeMin!.Value)
                    .WhereIf(actualStartTimeMax.HasValue, e => e.ActualStartTime <= actualStartTimeMax!.Value)
                    .WhereIf(actualEndTimeMin.HasValue, e => e.ActualEndTime >= actualEndTimeMin!.Value)
                    .WhereIf(actualEndTimeMax.HasValue, e => e.ActualEndTime <= actualEndTimeMax!.Value);
        }

        /// <summary>
        /// Returns the first planning whose ScheduleId matches, in database order, or null when the
        /// schedule has none. No other filter is applied.
        /// </summary>
        public async Task<SchedulePlanning?> FindByScheduleAsync(
            Guid scheduleId,
            CancellationToken cancellationToken = default)
        {
            return await (await GetQueryableAsync())
                .FirstOrDefaultAsync(x => x.ScheduleId == scheduleId, GetCancellationToken(cancellationToken));
        }
    }
}
