/*
 * Lists and counts WorkItemLabel rows with optional filters, using the ABP EF Core repository base
 * for data access. GetListAsync and GetCountAsync both route through ApplyFilter, so a page and
 * the total it belongs to see the same rows. The list then sorts by a dynamic string and pages.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.Schedule.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Jalrinix.Schedule.WorkItemLabels
{
    public class EfCoreWorkItemLabelRepository : EfCoreRepository<ScheduleDbContext, WorkItemLabel, Guid>, IWorkItemLabelRepository
    {
        public EfCoreWorkItemLabelRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<WorkItemLabel>> GetListAsync(
            string filterText = null,
            Guid? workItemId = null,
            string label = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, workItemId, label);
            // Whitespace or null sorting uses the WorkItemLabelConsts default. Otherwise the
            // string is parsed as Dynamic LINQ property names on WorkItemLabel.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemLabelConsts.GetDefaultSorting(false) : sorting);
            // Filtering runs before ordering and paging, so skipCount counts only rows that
            // already passed the filters.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? workItemId = null,
            string label = null,
            CancellationToken cancellationToken = default)
        {
            var query = (await GetQueryableAsync());
            query = ApplyFilter(query, filterText, workItemId, label);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<WorkItemLabel> ApplyFilter(
            IQueryable<WorkItemLabel> query,
            string filterText,
            Guid? workItemId = null,
            string label = null)
        {
            // filterText and label both match by substring on Label and are combined with AND when
            // both are given. For example, filterText "urg" with label "ent" keeps "urgent" but
            // drops "urgency". Whitespace-only strings count as absent.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Label.Contains(filterText))
                    .WhereIf(workItemId != null, e => e.WorkItemId == workItemId)
                    .WhereIf(!string.IsNullOrWhiteSpace(label), e => e.Label.Contains(label))
                ;
        }
    }
}
