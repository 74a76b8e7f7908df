/*
 * Reads schedule participants through Entity Framework Core for paged listings. GetListAsync and
 * GetCountAsync share ApplyFilter, so the reported total matches the set the pages are taken from.
 * The list adds dynamic sorting and skip/take paging, while the count runs the same filtered query
 * unpaged.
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

namespace Jalrinix.Schedule.ScheduleParticipants
{
    public class EfCoreScheduleParticipantRepository : EfCoreRepository<ScheduleDbContext, ScheduleParticipant, Guid>, IScheduleParticipantRepository
    {
        public EfCoreScheduleParticipantRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public async Task<List<ScheduleParticipant>> GetListAsync(
            string? filterText = null,
            Guid? userId = null,
            Guid? scheduleId = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, userId, scheduleId);
            // A null or blank sorting value falls back to the default sort string from the
            // constants class. Any other value is parsed at run time and must name real
            // properties.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleParticipantConsts.GetDefaultSorting(false) : sorting);
            // Skip then take: skip 10 with max 10 returns the second page of ten.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string? filterText = null,
            Guid? userId = null,
            Guid? scheduleId = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, userId, scheduleId);
            // Counts the whole filtered set, ignoring paging.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<ScheduleParticipant> ApplyFilter(
            IQueryable<ScheduleParticipant> query,
            string? filterText,
            Guid? userId = null,
            Guid? scheduleId = null)
        {
            // userId and scheduleId each narrow by exact match and are joined with AND, so passing
            // both keeps only that user's participation rows in that schedule.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                    .WhereIf(userId.HasValue, e => e.UserId == userId)
                    .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId);
        }
    }
}
