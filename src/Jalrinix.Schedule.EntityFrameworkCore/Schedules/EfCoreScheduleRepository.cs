/*
 * Reads schedules in two shapes: bare ScheduleEntity rows, and ScheduleWithNavigationProperties
 * wrappers that hold the schedule with its SchedulePlanning and ScheduleParticipant. Queries for
 * wrappers start from GetQueryForNavigationProperties, so their filters can test the planning
 * start time and the participant's user. Queries for entities start from DbSet and test only the
 * schedule's own columns. List methods filter, sort and then page, and count methods apply the
 * same criteria without paging. When a userId is given, imei is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.Schedule;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Jalrinix.Schedule.Schedules
{
    public class EfCoreScheduleRepository : EfCoreRepository<ScheduleDbContext, ScheduleEntity, Guid>, IScheduleRepository
    {
        public EfCoreScheduleRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Returns a list rather than a single wrapper; the list is empty when no schedule has the
        /// given id.
        /// </summary>
        public async Task<List<ScheduleWithNavigationProperties>> GetWithNavigationPropertiesAsync(Guid id)
        {
            return await (await GetQueryForNavigationProperties())
                .Where(e => e.ScheduleEntity.Id == id).ToListAsync();
        }

        /// <summary>
        /// Repeats the conditions of the wrapper ApplyFilter inline, so a change to either one must
        /// be copied to the other or counts will stop matching lists. Status is filtered only when
        /// it differs from the enum's default value. Because the parameter defaults to
        /// ScheduleStatus.進行中, callers that leave status out are filtered by that status, unless
        /// that member is the enum's zero value.
        /// </summary>
        public async Task<long> GetCountWithNavigationPropertiesAsync(string filterText = null, string name = null, string description = null, Guid? userId = null, string imei = null, DateTime? createTimeMin = null, DateTime? createTimeMax = null, DateTime? planStartTimeMin = null, DateTime? planStartTimeMax = null, ScheduleStatus status = ScheduleStatus.进行中, CancellationToken cancellationToken = default)
        {
            return await (await GetQueryForNavigationProperties()).WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ScheduleEntity.Name.Contains(filterText) || e.ScheduleEntity.Description.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.ScheduleEntity.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.ScheduleEntity.Description.Contains(description))
                .WhereIf(userId.HasValue, u => u.ScheduleEntity.UserId == userId || u.ScheduleParticipant.UserId == userId)
                .WhereIf(!userId.HasValue && !string.IsNullOrWhiteSpace(imei), e => e.ScheduleEntity.Imei == imei)
                .WhereIf(createTimeMin != null, e => e.ScheduleEntity.CreateTime >= createTimeMin.Value)
                .WhereIf(createTimeMax != null, e => e.ScheduleEntity.CreateTime <= createTimeMax.Value)
                .WhereIf(planStartTimeMin != null, e => e.SchedulePlanning.PlanStartTime >= planStartTimeMin.Value)
                .WhereIf(planStartTimeMax != null, e => e.SchedulePlanning.PlanStartTime <= planStartTimeMax.Value)
                .WhereIf(status != default, e => e.ScheduleEntity.Status == status).LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Returns one page of wrappers; the criteria are the same as
        /// GetCountWithNavigationPropertiesAsync, so its count gives the total for these pages.
        /// </summary>
        public async Task<List<ScheduleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string description = null, Guid? userId = null, string imei = null, DateTime? createTimeMin = null, DateTime? createTimeMax = null, DateTime? planStartTimeMin = null, DateTime? planStartTimeMax = null, ScheduleStatus status = ScheduleStatus.进行中, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationProperties();
            query = ApplyFilter(query, filterText, name, description, userId, imei, createTimeMin, createTimeMax, planStartTimeMin, planStartTimeMax, status);
            // The sort runs against the wrapper type, so a caller's sorting string must give paths
            // through its properties, such as ScheduleEntity.Name. That is why GetDefaultSorting
            // is called with true here and with false for bare entities.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleConsts.GetDefaultSorting(true) : sorting);
            // PageBy skips skipCount rows and takes maxResultCount rows from the sorted query;
            // with the default values it returns every match.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }
        /// <summary>
        /// Projects each schedule into one wrapper and fills SchedulePlanning and
        /// ScheduleParticipant from that schedule's navigation properties. Filters on those
        /// properties therefore become part of the same database query.
        /// </summary>
        protected virtual async Task<IQueryable<ScheduleWithNavigationProperties>> GetQueryForNavigationProperties()
        {
            return from schedule in (await GetDbSetAsync()).Include(x => x.SchedulePlanning)
                   select new ScheduleWithNavigationProperties
                   {
                       ScheduleEntity = schedule,
                       SchedulePlanning = schedule.SchedulePlanning,
                       ScheduleParticipant = schedule.ScheduleParticipant
                   };
        }

        /// <summary>
        /// Bounds are inclusive: a schedule whose CreateTime equals createTimeMin is kept.
        /// planStartTimeMin and planStartTimeMax test the SchedulePlanning's PlanStartTime, not the
        /// schedule's own columns.
        /// </summary>
        protected virtual IQueryable<ScheduleWithNavigationProperties> ApplyFilter(
            IQueryable<ScheduleWithNavigationProperties> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            DateTime? planStartTimeMin = null,
            DateTime? planStartTimeMax = null,
            ScheduleStatus status = ScheduleStatus.进行中)
        {
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ScheduleEntity.Name.Contains(filterText) || e.ScheduleEntity.Description.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.ScheduleEntity.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.ScheduleEntity.Description.Contains(description))
                .WhereIf(userId != null, e => e.ScheduleEntity.UserId == userId || e.ScheduleParticipant.UserId == userId)
                .WhereIf(userId == null && !string.IsNullOrWhiteSpace(imei), e => e.ScheduleEntity.Imei == imei)
                .WhereIf(createTimeMin != null, e => e.ScheduleEntity.CreateTime >= createTimeMin.Value)
                .WhereIf(createTimeMax != null, e => e.ScheduleEntity.CreateTime <= createTimeMax.Value)
                .WhereIf(planStartTimeMin != null, e => e.SchedulePlanning.PlanStartTime >= planStartTimeMin.Value)
                .WhereIf(planStartTimeMax != null, e => e.SchedulePlanning.PlanStartTime <= planStartTimeMax.Value)
                .WhereIf(status != default, e => e.ScheduleEntity.Status == status);
        }

        /// <summary>
        /// Lists bare schedules with no planning or participant data. Sorting falls back to
        /// GetDefaultSorting(false), and the page comes from PageBy.
        /// </summary>
        public async Task<List<ScheduleEntity>> GetListAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            ScheduleStatus status = ScheduleStatus.进行中,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // DbSet is an IQueryable of ScheduleEntity, so this call uses the entity overload of
            // ApplyFilter and not the wrapper overload.
            var query = ApplyFilter(DbSet, filterText, name, description, userId, imei, createTimeMin, createTimeMax, status);
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            ScheduleStatus status = ScheduleStatus.进行中,
            CancellationToken cancellationToken = default)
        {
            // Totals the same filtered set as GetListAsync for the same arguments.
            var query = ApplyFilter(DbSet, filterText, name, description, userId, imei, createTimeMin, createTimeMax, status);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Unlike the wrapper overload, userId here matches only the schedule's own UserId and not
        /// participants. For the same userId, the entity count can therefore be smaller than the
        /// wrapper count.
        /// </summary>
        protected virtual IQueryable<ScheduleEntity> ApplyFilter(
            IQueryable<ScheduleEntity> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            ScheduleStatus status = ScheduleStatus.进行中)
        {
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                .WhereIf(userId != null, e => e.UserId == userId)
                .WhereIf(userId == null && !string.IsNullOrWhiteSpace(imei), e => e.Imei == imei)
                .WhereIf(createTimeMin != null, e => e.CreateTime >= createTimeMin.Value)
                .WhereIf(createTimeMax != null, e => e.CreateTime <= createTimeMax.Value)
                .WhereIf(status != default, e => e.Status == status);
        }
    }
}
