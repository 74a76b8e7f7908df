/*
 * Reads WorkItemFile rows through the ABP EF Core repository base and adds a filtered, sorted,
 * paged list with a matching count. Both public queries start from the base class's queryable and
 * pass it through the same ApplyFilter, so a page and its total are computed under the same
 * conditions. Only the list adds ordering and paging.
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

namespace Jalrinix.Schedule.WorkItemFiles
{
    public class EfCoreWorkItemFileRepository : EfCoreRepository<ScheduleDbContext, WorkItemFile, Guid>, IWorkItemFileRepository
    {
        public EfCoreWorkItemFileRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<WorkItemFile>> GetListAsync(
            string? filterText = null,
            Guid? workItemId = null,
            Guid? fileToken = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, workItemId, fileToken);
            // An empty or whitespace sort string falls back to the default from
            // WorkItemFileConsts. Any other value is parsed by System.Linq.Dynamic.Core as
            // property names, so an unknown name throws when the query is built.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? WorkItemFileConsts.GetDefaultSorting(false) : sorting);
            // PageBy skips skipCount rows and then takes maxResultCount. With the defaults of 0
            // and int.MaxValue, every matching row is returned.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string? filterText = null,
            Guid? workItemId = null,
            Guid? fileToken = null,
            CancellationToken cancellationToken = default)
        {
            var query = (await GetQueryableAsync());
            query = ApplyFilter(query, filterText, workItemId, fileToken);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Each WhereIf adds its predicate only when its condition is true, so a null workItemId or
        /// fileToken leaves that column unconstrained.
        /// </summary>
        protected virtual IQueryable<WorkItemFile> ApplyFilter(
            IQueryable<WorkItemFile> query,
            string? filterText,
            Guid? workItemId = null,
            Guid? fileToken = null)
        {
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                    .WhereIf(workItemId != null, e => e.WorkItemId == workItemId)
                    .WhereIf(fileToken != null, e => e.FileToken == fileToken)
                ;
        }
    }
}
