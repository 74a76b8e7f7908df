/*
 * Reads ScheduleRemind rows through Entity Framework Core for paged lists and for counts.
 * GetListAsync and GetCountAsync pass the repository queryable through the same ApplyFilter with
 * the same criteria. The list then sorts and pages the result, and the count totals it, so a page
 * and its total describe one set of rows. Every criterion is optional, and a null value adds no
 * condition.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.Schedule;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Jalrinix.Schedule.EntityFrameworkCore;

namespace Jalrinix.Schedule.ScheduleReminds
{
    public class EfCoreScheduleRemindRepository : EfCoreRepository<ScheduleDbContext, ScheduleRemind, Guid>, IScheduleRemindRepository
    {
        public EfCoreScheduleRemindRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Returns one sorted page of matching reminders. With the default skipCount 0 and
        /// maxResultCount int.MaxValue, it returns every matching row.
        /// </summary>
        public async Task<List<ScheduleRemind>> GetListAsync(
            string filterText = null,
            Guid? remindConfigId = null,
            DateTime? remindTimeMin = null,
            DateTime? remindTimeMax = null,
            int? typeMin = null,
            int? typeMax = null,
            Guid? userId = null,
            int? statusMin = null,
            int? statusMax = null,
            int? resultMin = null,
            int? resultMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, remindConfigId, remindTimeMin, remindTimeMax, typeMin, typeMax, userId, statusMin, statusMax, resultMin, resultMax);
            // The sorting string is parsed at run time by System.Linq.Dynamic.Core, so a property
            // name that does not exist fails when the query is built. A blank string falls back to
            // ScheduleRemindConsts.GetDefaultSorting(false). Sorting comes before PageBy so that
            // pages follow a fixed order; for example, skipCount 20 with maxResultCount 10 yields
            // rows 21 to 30.
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleRemindConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Counts matching reminders with the same criteria as GetListAsync but without sorting or
        /// paging, giving the total a pager needs.
        /// </summary>
        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? remindConfigId = null,
            DateTime? remindTimeMin = null,
            DateTime? remindTimeMax = null,
            int? typeMin = null,
            int? typeMax = null,
            Guid? userId = null,
            int? statusMin = null,
            int? statusMax = null,
            int? resultMin = null,
            int? resultMax = null,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryableAsync();
            query = ApplyFilter(query, filterText, remindConfigId, remindTimeMin, remindTimeMax, typeMin, typeMax, userId, statusMin, statusMax, resultMin, resultMax);
            // The count is a long, and the token is resolved through the repository base class
            // before the query runs.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Each WhereIf adds its Where only when its condition is true, so the conditions that
        /// apply are combined with AND. Min/max pairs are inclusive: typeMin 1 with typeMax 3 keeps
        /// Type 1, 2 and 3. If a min is larger than its max, no row matches. The method is virtual
        /// so a subclass can change the criteria for both the list and the count at once.
        /// </summary>
        protected virtual IQueryable<ScheduleRemind> ApplyFilter(
            IQueryable<ScheduleRemind> query,
            string filterText,
            Guid? remindConfigId = null,
            DateTime? remindTimeMin = null,
            DateTime? remindTimeMax = null,
            int? typeMin = null,
            int? typeMax = null,
            Guid? userId = null,
            int? statusMin = null,
            int? statusMax = null,
            int? resultMin = null,
            int? resultMax = null)
        {
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                .WhereIf(remindConfigId.HasValue, e => e.RemindConfigId == remindConfigId)
                .WhereIf(remindTimeMin.HasValue, e => e.RemindTime >= remindTimeMin.Value)
                .WhereIf(remindTimeMax.HasValue, e => e.RemindTime <= remindTimeMax.Value)
                .WhereIf(typeMin.HasValue, e => e.Type >= typeMin.Value)
                .WhereIf(typeMax.HasValue, e => e.Type <= typeMax.Value)
                .WhereIf(userId.HasValue, e => e.UserId == userId)
                .WhereIf(statusMin.HasValue, e => e.Status >= statusMin.Value)
                .WhereIf(statusMax.HasValue, e => e.Status <= statusMax.Value)
                .WhereIf(resultMin.HasValue, e => e.Result >= resultMin.Value)
                .WhereIf(resultMax.HasValue, e => e.Result <= resultMax.Value);
        }
    }
}
