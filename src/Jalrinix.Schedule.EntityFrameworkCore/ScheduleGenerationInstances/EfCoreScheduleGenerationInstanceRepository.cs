/*
 * Reads schedule generation instances through Entity Framework Core for paged listings.
 * GetListAsync and GetCountAsync both pass their arguments through ApplyFilter, so a page and its
 * total count come from the same filtered set. Only the list then sorts and pages; the count just
 * counts. Each filter argument left null adds no condition.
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

namespace Jalrinix.Schedule.ScheduleGenerationInstances
{
    /// <summary>
    /// The ABP base repository supplies GetQueryableAsync over the ScheduleDbContext set and the
    /// standard CRUD operations for Guid-keyed instances.
    /// </summary>
    public class EfCoreScheduleGenerationInstanceRepository : EfCoreRepository<ScheduleDbContext, ScheduleGenerationInstance, Guid>, IScheduleGenerationInstanceRepository
    {
        public EfCoreScheduleGenerationInstanceRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Builds the filtered query, orders it, then skips and takes. With the defaults of skip 0
        /// and max int.MaxValue, every matching row is returned.
        /// </summary>
        public async Task<List<ScheduleGenerationInstance>> GetListAsync(
            string filterText = null,
            Guid? scheduleId = null,
            Guid? scheduleCycleId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(
                await GetQueryableAsync(), 
                filterText,
                scheduleId,
                scheduleCycleId,
                createTimeMin,
                createTimeMax);
            // System.Linq.Dynamic.Core parses the sort string at run time, so it must name real
            // properties, such as a property name followed by desc. A null or blank string falls
            // back to the default from the constants class. Sorting before paging keeps page
            // boundaries consistent between calls.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleGenerationInstanceConsts.GetDefaultSorting(false) : sorting);
            // PageBy skips and then takes: skip 20 with max 10 returns matches 21 to 30.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? scheduleId = null,
            Guid? scheduleCycleId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(
                await GetQueryableAsync(), 
                filterText,
                scheduleId,
                scheduleCycleId,
                createTimeMin,
                createTimeMax);
            // GetCancellationToken lets the ABP base class supply a token when the caller passes
            // none.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Virtual, so a subclass can add conditions.
        /// </summary>
        protected virtual IQueryable<ScheduleGenerationInstance> ApplyFilter(
            IQueryable<ScheduleGenerationInstance> query,
            string filterText,
            Guid? scheduleId = null,
            Guid? scheduleCycleId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null)
        {
            // Every condition is joined with AND. Both time bounds are inclusive, so a min equal
            // to the max keeps only rows created at exactly that moment.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                    .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
                    .WhereIf(scheduleCycleId.HasValue, e => e.ScheduleCycleId == scheduleCycleId)
                    .WhereIf(createTimeMin.HasValue, e => e.CreateTime >= createTimeMin.Value)
                    .WhereIf(createTimeMax.HasValue, e => e.CreateTime <= createTimeMax.Value);
        }
    }
}
