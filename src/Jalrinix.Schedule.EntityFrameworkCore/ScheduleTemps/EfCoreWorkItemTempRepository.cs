/*
 * Reads WorkItemTemp rows for paged lists and counts through one shared ApplyFilter. The free-text
 * filterText is searched across Name, Description and BusinessType. The name, description and
 * businessType arguments are substring matches on their own columns, while scheduleTempId and
 * businessId must match exactly. Null or blank arguments add no condition.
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

namespace Jalrinix.Schedule.ScheduleTemps
{
    public class EfCoreWorkItemTempRepository : EfCoreRepository<ScheduleDbContext, WorkItemTemp, Guid>, IWorkItemTempRepository
    {
        public EfCoreWorkItemTempRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Filters the DbSet, then sorts by the dynamic sorting string, or by
        /// WorkItemTempConsts.GetDefaultSorting(false) when that string is blank. It then skips
        /// skipCount rows and takes maxResultCount rows.
        /// </summary>
        public async Task<List<WorkItemTemp>> GetListAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? scheduleTempId = null,
            string businessType = null,
            Guid? businessId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(DbSet, filterText, name, description, scheduleTempId, businessType, businessId);
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemTempConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Totals the rows that GetListAsync would return across all pages, because it uses the
        /// same ApplyFilter arguments.
        /// </summary>
        public async Task<long> GetCountAsync(
            string filterText = null,
            string name = null,
            string description = null,
            Guid? scheduleTempId = null,
            string businessType = null,
            Guid? businessId = null,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryableAsync();
            query = ApplyFilter(query, filterText, name, description, scheduleTempId, businessType, businessId);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// filterText matches if any one of its three columns contains it, and that result is then
        /// combined with AND with the other criteria. For example, filterText "plan" with
        /// businessType "A" keeps a row only if "plan" occurs in Name, Description or BusinessType
        /// and "A" occurs in BusinessType. The Contains calls are translated into database
        /// substring tests.
        /// </summary>
        protected virtual IQueryable<WorkItemTemp> ApplyFilter(
            IQueryable<WorkItemTemp> query,
            string filterText,
            string name = null,
            string description = null,
            Guid? scheduleTempId = null,
            string businessType = null,
            Guid? businessId = null)
        {
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.BusinessType.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                .WhereIf(scheduleTempId.HasValue, e => e.ScheduleTempId == scheduleTempId)
                .WhereIf(!string.IsNullOrWhiteSpace(businessType), e => e.BusinessType.Contains(businessType))
                .WhereIf(businessId.HasValue, e => e.BusinessId == businessId);
        }
    }
}
