/*
 * Provides filtered, sorted and paged queries over the ScheduleDbContext for ScheduleBusinessTemp
 * rows and for ScheduleTemp rows, the latter either alone or paired with their user. Each public
 * list or count method builds a queryable, narrows it through the matching ApplyFilter overload
 * and then sorts, pages or counts it in the database. For ScheduleTemp, the navigation query
 * left-joins UserBases and ScheduleBusinessTemps. The navigation list and GetCountAsync run over
 * that joined query, while GetListAsync reads the entity set directly. A null or blank filter
 * argument leaves its predicate off.
 */
namespace Jalrinix.Schedule.ScheduleTemps
{
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using System.Threading;
    using System.Threading.Tasks;
    using Jalrinix.Schedule.EntityFrameworkCore;
    using Jalrinix.AbpExtensions.Users.EntityFrameworkCore;
    using Volo.Abp.Domain.Repositories;
    using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
    using Volo.Abp.EntityFrameworkCore;
    using System.Linq.Expressions;

    /// <summary>
    /// Repository for ScheduleBusinessTemp. Besides the base CRUD members, it adds the filtered
    /// list and count below, and both go through ApplyFilter.
    /// </summary>
    public class EfCoreScheduleBusinessTempRepository :
        EfCoreRepository<ScheduleDbContext, ScheduleBusinessTemp, Guid>,
        IScheduleBusinessTempRepository,IRepository<ScheduleBusinessTemp, Guid>,IRepository<ScheduleBusinessTemp>,IReadOnlyRepository<ScheduleBusinessTemp>,IReadOnlyBasicRepository<ScheduleBusinessTemp>,IRepository,IBasicRepository<ScheduleBusinessTemp>,
        IReadOnlyRepository<ScheduleBusinessTemp, Guid>,IReadOnlyBasicRepository<ScheduleBusinessTemp, Guid>,IBasicRepository<ScheduleBusinessTemp, Guid>
    {
        public EfCoreScheduleBusinessTempRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<ScheduleBusinessTemp>> GetListAsync(
            string filterText = null,
            Guid? scheduleTempId = null,
            string businessType = null,
            Guid? businessId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, scheduleTempId, businessType, businessId);
            // A blank sorting uses ScheduleBusinessTempConsts.GetDefaultSorting(false). PageBy
            // then skips skipCount rows and takes maxResultCount, so skipCount 0 with
            // maxResultCount 25 yields the first 25 sorted rows.
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleBusinessTempConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? scheduleTempId = null,
            string businessType = null,
            Guid? businessId = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, scheduleTempId, businessType, businessId);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<ScheduleBusinessTemp> ApplyFilter(
            IQueryable<ScheduleBusinessTemp> query,
            string filterText,
            Guid? scheduleTempId = null,
            string businessType = null,
            Guid? businessId = null)
        {
            // filterText and businessType both substring-test BusinessType, so when both are given
            // each must appear. For example, filterText "ord" with businessType "order" keeps
            // "order" but not "ordinal". The ids match by equality.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.BusinessType.Contains(filterText))
                    .WhereIf(scheduleTempId != null, e => e.ScheduleTempId == scheduleTempId)
                    .WhereIf(!string.IsNullOrWhiteSpace(businessType), e => e.BusinessType.Contains(businessType))
                    .WhereIf(businessId != null, e => e.BusinessId == businessId);
        }
    }

    /// <summary>
    /// Repository for ScheduleTemp that returns templates alone or wrapped with their user in
    /// ScheduleTempWithNavigationProperties. The two ApplyFilter overloads apply the same rules to
    /// each shape.
    /// </summary>
    public class EfCoreScheduleTempRepository :
        EfCoreRepository<ScheduleDbContext, ScheduleTemp, Guid>,
        IScheduleTempRepository,IRepository<ScheduleTemp, Guid>,IRepository<ScheduleTemp>,IReadOnlyRepository<ScheduleTemp>,IReadOnlyBasicRepository<ScheduleTemp>,IRepository,IBasicRepository<ScheduleTemp>,
        IReadOnlyRepository<ScheduleTemp, Guid>,IReadOnlyBasicRepository<ScheduleTemp, Guid>,IBasicRepository<ScheduleTemp, Guid>
    {
        public EfCoreScheduleTempRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<ScheduleTempWithNavigationProperties>> GetWithNavigationPropertiesAsync(
            Guid id,
            CancellationToken cancellationToken = default)
        {
            // Reuses the joined query filtered to one id, so the result is a list, and it is empty
            // when no template has that id.
            return await (await GetQueryForNavigationProperties()).Where(e => e.ScheduleTemp.Id == id).ToListAsync();
        }

        public async Task<List<ScheduleTempWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // The order filter, then sort, then page matters, because paging must cut the already
            // filtered and sorted set.
            var query = await GetQueryForNavigationProperties();

            query = ApplyFilter(query, filterText, name, description, userId, createTimeMin, createTimeMax);
            // The default order here comes from GetDefaultSorting(true), whereas the entity-only
            // list passes false. A caller's sorting is parsed against
            // ScheduleTempWithNavigationProperties, so it needs paths such as ScheduleTemp.Name.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleTempConsts.GetDefaultSorting(true) : sorting);

            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        protected virtual async Task<IQueryable<ScheduleTempWithNavigationProperties>> GetQueryForNavigationProperties()
        {
            // This is a left join: a template whose UserId matches no UserBases row still appears,
            // with User null.
            var query = from scheduleTemp in (await GetQueryableAsync())
                        join base_user in (await GetDbContextAsync()).UserBases on scheduleTemp.UserId equals base_user.Id into base_users
                        from base_user in base_users.DefaultIfEmpty()
                        join scheduleBusinessTemp in (await GetDbContextAsync()).ScheduleBusinessTemps on scheduleTemp.Id equals scheduleBusinessTemp.ScheduleTempId into scheduleBusinessTemps
                        from scheduleBusinessTemp in scheduleBusinessTemps.Take(1).DefaultIfEmpty()
                        select new ScheduleTempWithNavigationProperties
                        {
                            ScheduleTemp = scheduleTemp,
                            User = base_user
                        };

            return query;
        }

        protected virtual IQueryable<ScheduleTempWithNavigationProperties> ApplyFilter(
            IQueryable<ScheduleTempWithNavigationProperties> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null)
        {
            // filterText matches a substring of Name, Description or Url, while name and
            // description each test only their own field. The CreateTime bounds are inclusive, so
            // setting createTimeMin and createTimeMax to the same instant keeps only rows created
            // exactly then.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ScheduleTemp.Name.Contains(filterText) || e.ScheduleTemp.Description.Contains(filterText) || e.ScheduleTemp.Url.Contains(filterText))
                    .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.ScheduleTemp.Name.Contains(name))
                    .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.ScheduleTemp.Description.Contains(description))
                    .WhereIf(userId != null, e => e.ScheduleTemp.UserId == userId)
                    .WhereIf(createTimeMin.HasValue, e => e.ScheduleTemp.CreateTime >= createTimeMin.Value)
                    .WhereIf(createTimeMax.HasValue, e => e.ScheduleTemp.CreateTime <= createTimeMax.Value);
        }

        public async Task<List<ScheduleTemp>> GetListAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // Reads the entity set without the joins, so the results carry no user and sorting
            // names ScheduleTemp properties directly.
            var query = ApplyFilter(DbSet, filterText, name, description, userId, createTimeMin, createTimeMax);
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleTempConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null,
            CancellationToken cancellationToken = default)
        {
            // Counts over the joined query, through the same filter overload as
            // GetListWithNavigationPropertiesAsync, so the total follows that method's filtered
            // set.
            var query = await GetQueryForNavigationProperties();

            query = ApplyFilter(query, filterText, name, description, userId, createTimeMin, createTimeMax);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<ScheduleTemp> ApplyFilter(
            IQueryable<ScheduleTemp> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? userId = null,
            DateTime? createTimeMin = null,
            DateTime? createTimeMax = null)
        {
            // Entity-only counterpart of the filter above. Each null Guid or DateTime, or blank
            // string, leaves its predicate off.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.Url.Contains(filterText))
                    .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                    .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                    .WhereIf(userId != null, e => e.UserId == userId)
                    .WhereIf(createTimeMin.HasValue, e => e.CreateTime >= createTimeMin.Value)
                    .WhereIf(createTimeMax.HasValue, e => e.CreateTime <= createTimeMax.Value);
        }
    }
}
