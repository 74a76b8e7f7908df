/*
 * Queries WorkItem rows for listing and counting, either as bare entities or joined with their
 * schedule and user. The navigation path builds a joined query in GetQueryForNavigationProperties,
 * filters it with the ApplyFilter overload for the wrapper type, then sorts and pages. The entity
 * path filters with the WorkItem overload, which also takes an imei criterion. GetCountAsync uses
 * the entity path. GetListWithNavigationPropertiesByScheduleIdAsync is a fixed-argument shortcut
 * into the navigation list.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.AbpExtensions.Users;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;
using Jalrinix.Schedule.Schedules;

namespace Jalrinix.Schedule.WorkItems
{
    public class EfCoreWorkItemRepository : EfCoreRepository<ScheduleDbContext, WorkItem, Guid>, IWorkItemRepository
    {
        public EfCoreWorkItemRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        /// <summary>
        /// Returns null when no joined row has this id. Because the schedule join is inner, this
        /// includes a work item whose schedule row does not exist.
        /// </summary>
        public async Task<WorkItemWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
        {
            return await (await GetQueryForNavigationProperties())
                .FirstOrDefaultAsync(e => e.WorkItem.Id == id, GetCancellationToken(cancellationToken));
        }

        public async Task<List<WorkItemWithNavigationProperties>> GetListWithNavigationPropertiesByScheduleIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            // The positional nulls fill filterText, name and description, so id lands in
            // scheduleId. The result holds at most 500 rows from the start of the default
            // ordering, so a schedule with more work items returns only the first 500.
            return await GetListWithNavigationPropertiesAsync(null, null, null, id, maxResultCount: 500, skipCount: 0, cancellationToken: GetCancellationToken(cancellationToken));
        }

        public async Task<List<WorkItemWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? scheduleId = null,
            bool? isCompleted = null,
            DateTime? completedTimeMin = null,
            DateTime? completedTimeMax = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationProperties();
            // Filtering runs on the joined query before ordering and paging, so Skip and Take act
            // only on matching rows.
            query = ApplyFilter(query, 
                filterText, 
                name, 
                description, 
                scheduleId, 
                isCompleted, 
                completedTimeMin, 
                completedTimeMax, 
                userId, 
                createTimeMin, 
                createTimeMax);
            // Sort strings here resolve against WorkItemWithNavigationProperties, not WorkItem. A
            // caller-supplied sort must therefore name fields through WorkItem, Schedule or User,
            // and this call passes true to GetDefaultSorting where the entity list passes false.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemConsts.GetDefaultSorting(true) : sorting);
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        protected virtual async Task<IQueryable<WorkItemWithNavigationProperties>> GetQueryForNavigationProperties()
        {
            // The inner join to ScheduleEntity drops work items without a matching schedule. The
            // group join on UserBase followed by DefaultIfEmpty is a left join, so User is null
            // when UserId matches no user. All three sets come from the same DbContext, so EF Core
            // can translate the whole expression to SQL.
            return from workItem in (await GetQueryableAsync())
                   join schedule in (await GetDbContextAsync()).Set<ScheduleEntity>() on workItem.ScheduleId equals schedule.Id
                   join user in (await GetDbContextAsync()).Set<UserBase>() on workItem.UserId equals user.Id into users
                   from user in users.DefaultIfEmpty()
                   select new WorkItemWithNavigationProperties
                   {
                       WorkItem = workItem,
                       Schedule = schedule,
                       User = user
                   };
        }

        /// <summary>
        /// Mirrors the entity ApplyFilter but reaches fields through e.WorkItem and has no imei
        /// criterion. filterText matches when either Name or Description contains it. The min and
        /// max pairs are inclusive, so a row whose CreateTime equals createTimeMin is kept.
        /// </summary>
        protected virtual IQueryable<WorkItemWithNavigationProperties> ApplyFilter(
            IQueryable<WorkItemWithNavigationProperties> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? scheduleId = null,
            bool? isCompleted = null,
            DateTime? completedTimeMin = null,
            DateTime? completedTimeMax = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null)
        {
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.WorkItem.Name.Contains(filterText) || e.WorkItem.Description.Contains(filterText))
                    .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.WorkItem.Name.Contains(name))
                    .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.WorkItem.Description.Contains(description))
                    .WhereIf(scheduleId.HasValue, e => e.WorkItem.ScheduleId == scheduleId)
                    .WhereIf(isCompleted.HasValue, e => e.WorkItem.IsCompleted == isCompleted)
                    .WhereIf(completedTimeMin != null, e => e.WorkItem.CompletedTime >= completedTimeMin)
                    .WhereIf(completedTimeMax != null, e => e.WorkItem.CompletedTime <= completedTimeMax)
                    .WhereIf(userId.HasValue, e => e.WorkItem.UserId == userId)
                    .WhereIf(createTimeMin != null, e => e.WorkItem.CreateTime >= createTimeMin)
                    .WhereIf(createTimeMax != null, e => e.WorkItem.CreateTime <= createTimeMax)
                ;
        }

        public async Task<List<WorkItem>> GetListAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? scheduleId = null,
            bool? isCompleted = null,
            DateTime? completedTimeMin = null,
            DateTime? completedTimeMax = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // imei is forwarded here, but ApplyFilter only uses it when userId is null.
            var query = ApplyFilter((await GetQueryableAsync()), filterText, name, description, scheduleId, isCompleted, completedTimeMin, completedTimeMax, userId, imei, createTimeMin, createTimeMax);
            // Entity-level sorting: GetDefaultSorting receives false, and custom sort strings name
            // WorkItem properties directly.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemConsts.GetDefaultSorting(false) : sorting);
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? scheduleId = null,
            bool? isCompleted = null,
            DateTime? completedTimeMin = null,
            DateTime? completedTimeMax = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            CancellationToken cancellationToken = default)
        {
            // Counting uses the entity query with no joins, so it takes the same arguments, imei
            // included, as GetListAsync.
            var query = (await GetQueryableAsync());
            query = ApplyFilter(query, filterText, name, description, scheduleId, isCompleted, completedTimeMin, completedTimeMax, userId, imei, createTimeMin, createTimeMax);
            // GetCancellationToken lets ABP supply an ambient token when the caller passes none.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<WorkItem> ApplyFilter(
            IQueryable<WorkItem> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? scheduleId = null,
            bool? isCompleted = null,
            DateTime? completedTimeMin = null,
            DateTime? completedTimeMax = null,
            Guid? userId = null,
            string imei = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null)
        {
            // imei is checked only when userId is absent. With userId set, rows match on UserId
            // alone and imei is ignored. With userId null and imei "abc", only rows whose Imei
            // equals "abc" exactly, not by substring, remain. As elsewhere, whitespace-only
            // strings are treated as absent and each WhereIf adds its condition only when the
            // argument is present.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText))
                    .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                    .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                    .WhereIf(scheduleId.HasValue, e => e.ScheduleId == scheduleId)
                    .WhereIf(isCompleted.HasValue, e => e.IsCompleted == isCompleted)
                    .WhereIf(completedTimeMin != null, e => e.CompletedTime >= completedTimeMin)
                    .WhereIf(completedTimeMax != null, e => e.CompletedTime <= completedTimeMax)
                    .WhereIf(userId.HasValue, e => e.UserId == userId)
                    .WhereIf(userId == null && !string.IsNullOrWhiteSpace(imei), e => e.Imei == imei)
                    .WhereIf(createTimeMin != null, e => e.CreateTime >= createTimeMin)
                    .WhereIf(createTimeMax != null, e => e.CreateTime <= createTimeMax)
                ;
        }

    }
}
