/*
 * Reads reminder configurations through Entity Framework Core. GetListAsync and GetCountAsync
 * share ApplyFilter for paged listings, so totals match pages. FindAsync and
 * GetListByScheduleAsync use their own lookup: they always narrow by schedule, and narrow by user
 * only when one is given. Text filters are substring matches on RemindRule.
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

namespace Jalrinix.Schedule.ScheduleRemindConfigs
{
    public class EfCoreScheduleRemindConfigRepository : EfCoreRepository<ScheduleDbContext, ScheduleRemindConfig, Guid>, IScheduleRemindConfigRepository
    {
        public EfCoreScheduleRemindConfigRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public async Task<List<ScheduleRemindConfig>> GetListAsync(
            string filterText = null,
            Guid? scheduleId = null,
            string remindRule = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            Guid? userId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // Applies the shared filters, then sorts and pages below. The defaults of skip 0 and
            // max int.MaxValue return every match.
            var query = ApplyFilter((await GetQueryableAsync()), filterText, scheduleId, remindRule, createTimeMin, createTimeMax, userId);
            // A null or blank sorting value falls back to the default from the constants class.
            // Any other value is parsed at run time as a dynamic sort expression.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleRemindConfigConsts.GetDefaultSorting(false) : sorting);
            // PageBy skips then takes: skip 30 with max 15 returns matches 31 to 45.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? scheduleId = null,
            string remindRule = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            Guid? userId = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, scheduleId, remindRule, createTimeMin, createTimeMax, userId);
            // Counts the same filtered set, unpaged.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Virtual, so a subclass can add conditions. All conditions combine with AND.
        /// </summary>
        protected virtual IQueryable<ScheduleRemindConfig> ApplyFilter(
            IQueryable<ScheduleRemindConfig> query,
            string filterText,

            Guid? scheduleId = null,
            string remindRule = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            Guid? userId = null)
        {
            // filterText and remindRule both test RemindRule with Contains, so a row must contain
            // both substrings. Blank strings add no condition. The create-time bounds are
            // inclusive. When userId is given, rows whose UserId is null do not match it.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.RemindRule.Contains(filterText))
                    .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
                    .WhereIf(!string.IsNullOrWhiteSpace(remindRule), e => e.RemindRule.Contains(remindRule))
                    .WhereIf(createTimeMin.HasValue, e => e.CreateTime >= createTimeMin.Value)
                    .WhereIf(createTimeMax.HasValue, e => e.CreateTime <= createTimeMax.Value)
                    .WhereIf(userId.HasValue, e => e.UserId == userId);
        }

        /// <summary>
        /// Returns the first match in database order, or null. When userId is null, configs of any
        /// user, and those with no user, all qualify.
        /// </summary>
        public async Task<ScheduleRemindConfig> FindAsync(
            Guid scheduleId,
            Guid? userId = null,
            CancellationToken cancellationToken = default)
        {
            // The HasValue check on the row keeps configs without a user out whenever a userId is
            // supplied.
            return await (await GetQueryableAsync())
                .Where(x => x.ScheduleId == scheduleId)
                .WhereIf(userId.HasValue, x => x.UserId.HasValue && x.UserId.Value == userId.Value)
                .FirstOrDefaultAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Uses the same conditions as FindAsync but returns every match, as an empty list rather
        /// than null when nothing matches.
        /// </summary>
        public async Task<List<ScheduleRemindConfig>> GetListByScheduleAsync(
            Guid scheduleId,
            Guid? userId = null,
            CancellationToken cancellationToken = default)
        {
            return await (await GetQueryableAsync())
                .Where(x => x.ScheduleId == scheduleId)
                .WhereIf(userId.HasValue, x => x.UserId.HasValue && x.UserId.Value == userId.Value)
                .ToListAsync(GetCancellationToken(cancellationToken));
        }
    }
}
