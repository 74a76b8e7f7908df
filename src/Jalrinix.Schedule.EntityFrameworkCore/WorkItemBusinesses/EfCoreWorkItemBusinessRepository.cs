/*
 * Serves filtered, sorted and paged reads of WorkItemBusiness rows from the ScheduleDbContext,
 * while the ABP EF Core base repository supplies the standard CRUD members. GetListAsync and
 * GetCountAsync pass identical optional arguments through ApplyFilter, so the count matches the
 * set the list pages over. Rows are narrowed by work item id, business id and business type text,
 * and a null or blank argument leaves its filter off.
 */
namespace Jalrinix.Schedule.WorkItemBusinesses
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

    public class EfCoreWorkItemBusinessRepository :
        EfCoreRepository<ScheduleDbContext, WorkItemBusiness, Guid>,
        IWorkItemBusinessRepository,IRepository<WorkItemBusiness, Guid>,IRepository<WorkItemBusiness>,IReadOnlyRepository<WorkItemBusiness>,IReadOnlyBasicRepository<WorkItemBusiness>,IRepository,IBasicRepository<WorkItemBusiness>,
        IReadOnlyRepository<WorkItemBusiness, Guid>,IReadOnlyBasicRepository<WorkItemBusiness, Guid>,IBasicRepository<WorkItemBusiness, Guid>
    {
        public EfCoreWorkItemBusinessRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<WorkItemBusiness>> GetListAsync(
            string filterText = null,
            Guid? workItemId = null,
            string businessType = null,
            Guid? businessId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, workItemId, businessType, businessId);
            // A blank sorting uses WorkItemBusinessConsts.GetDefaultSorting(false). PageBy skips
            // skipCount rows and takes maxResultCount, and the int.MaxValue default returns every
            // remaining row.
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemBusinessConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? workItemId = null,
            string businessType = null,
            Guid? businessId = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, workItemId, businessType, businessId);
            // Filtering only, with no order or paging, so the total suits a pager.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<WorkItemBusiness> ApplyFilter(
            IQueryable<WorkItemBusiness> query,
            string filterText,
            Guid? workItemId = null,
            string businessType = null,
            Guid? businessId = null)
        {
            // filterText and businessType both substring-test BusinessType, so when both are set
            // each must occur in it. The ids match by equality, and all active predicates combine
            // with AND.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.BusinessType.Contains(filterText))
                    .WhereIf(workItemId != null, e => e.WorkItemId == workItemId)
                    .WhereIf(!string.IsNullOrWhiteSpace(businessType), e => e.BusinessType.Contains(businessType))
                    .WhereIf(businessId != null, e => e.BusinessId == businessId);
        }
    }
}
