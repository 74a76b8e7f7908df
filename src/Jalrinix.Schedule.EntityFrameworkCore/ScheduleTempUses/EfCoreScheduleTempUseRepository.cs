/*
 * Serves filtered, sorted and paged reads of ScheduleTempUse rows from the ScheduleDbContext,
 * while the ABP EF Core base repository supplies the standard CRUD members. GetListAsync and
 * GetCountAsync both start from the repository queryable and pass the same optional arguments
 * through ApplyFilter, so a count covers exactly the rows the list pages over. Each supplied id
 * narrows by equality, and a null argument leaves its filter off.
 */
namespace Jalrinix.Schedule.ScheduleTempUses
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

    public class EfCoreScheduleTempUseRepository :
        EfCoreRepository<ScheduleDbContext, ScheduleTempUse, Guid>,
        IScheduleTempUseRepository,IRepository<ScheduleTempUse, Guid>,IRepository<ScheduleTempUse>,IReadOnlyRepository<ScheduleTempUse>,IReadOnlyBasicRepository<ScheduleTempUse>,IRepository,IBasicRepository<ScheduleTempUse>,
        IReadOnlyRepository<ScheduleTempUse, Guid>,IReadOnlyBasicRepository<ScheduleTempUse, Guid>,IBasicRepository<ScheduleTempUse, Guid>
    {
        public EfCoreScheduleTempUseRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<ScheduleTempUse>> GetListAsync(
            string filterText = null,
            Guid? scheduleTempId = null,
            Guid? scheduleId = null,
            Guid? userId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, scheduleTempId, scheduleId, userId);
            // A blank sorting falls back to ScheduleTempUseConsts.GetDefaultSorting(false), and
            // any other text is parsed by System.Linq.Dynamic.Core, so it must name entity
            // properties, e.g. "UserId desc". PageBy skips skipCount rows and takes
            // maxResultCount: skipCount 20 with maxResultCount 10 returns rows 21 to 30.
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? ScheduleTempUseConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            Guid? scheduleTempId = null,
            Guid? scheduleId = null,
            Guid? userId = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, scheduleTempId, scheduleId, userId);
            // Only filtering applies, with no order or paging, so this is the total a pager needs.
            // GetCancellationToken falls back to the ambient ABP token when none is passed.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<ScheduleTempUse> ApplyFilter(
            IQueryable<ScheduleTempUse> query,
            string filterText,
            Guid? scheduleTempId = null,
            Guid? scheduleId = null,
            Guid? userId = null)
        {
            // WhereIf adds each predicate only when its condition holds, and added predicates
            // combine with AND. The filterText predicate is e => true, so filterText removes no
            // rows.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => true)
                    .WhereIf(scheduleTempId != null, e => e.ScheduleTempId == scheduleTempId)
                    .WhereIf(scheduleId != null, e => e.ScheduleId == scheduleId)
                    .WhereIf(userId != null, e => e.UserId == userId);
        }
    }
}
