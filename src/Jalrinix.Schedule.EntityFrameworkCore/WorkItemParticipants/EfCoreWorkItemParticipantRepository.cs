/*
 * Lists and counts WorkItemParticipant rows, optionally narrowed to one work item, one user, or
 * both. Both public methods pass their source query through ApplyFilter. The list additionally
 * orders by a dynamic sort string and then pages with skipCount and maxResultCount.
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

namespace Jalrinix.Schedule.WorkItemParticipants
{
    public class EfCoreWorkItemParticipantRepository : EfCoreRepository<ScheduleDbContext, WorkItemParticipant, Guid>, IWorkItemParticipantRepository
    {
        public EfCoreWorkItemParticipantRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<WorkItemParticipant>> GetListAsync(
            string filterText = null,
            Guid? workItemId = null,
            Guid? userId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter(DbSet, filterText, workItemId, userId);
            // A null or whitespace sorting falls back to WorkItemParticipantConsts' default. Any
            // other text must name WorkItemParticipant properties in Dynamic LINQ syntax.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemParticipantConsts.GetDefaultSorting(false) : sorting);
            // The query runs only here, when ToListAsync executes it. With the default paging of 0
            // and int.MaxValue, all filtered rows come back.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? workItemId = null,
            Guid? userId = null,
            CancellationToken cancellationToken = default)
        {
            var query = (await GetQueryableAsync());
            query = ApplyFilter(query, filterText, workItemId, userId);
            // Counts the filtered rows as a 64-bit value, without ordering or paging.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<WorkItemParticipant> ApplyFilter(
            IQueryable<WorkItemParticipant> query,
            string filterText,
            Guid? workItemId = null,
            Guid? userId = null)
        {
            // workItemId and userId each add an equality test when set. Giving both keeps only
            // that user's rows on that work item.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                    .WhereIf(workItemId != null, e => e.WorkItemId == workItemId)
                    .WhereIf(userId.HasValue, e => e.UserId == userId)
                ;
        }

    }
}
