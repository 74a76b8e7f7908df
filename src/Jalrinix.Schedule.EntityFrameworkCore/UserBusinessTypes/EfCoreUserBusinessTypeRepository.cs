/*
 * Serves filtered, sorted and paged reads of UserBusinessType rows from the ScheduleDbContext,
 * while the ABP EF Core base repository supplies the standard CRUD members. GetListAsync and
 * GetCountAsync share ApplyFilter, so the count covers exactly the rows the list pages through.
 * Rows can be narrowed by business type text, owning user and an inclusive Frequency range, and
 * each null or blank argument leaves its filter off.
 */
namespace Jalrinix.Schedule.UserBusinessTypes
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

    public class EfCoreUserBusinessTypeRepository :
        EfCoreRepository<ScheduleDbContext, UserBusinessType, Guid>,
        IUserBusinessTypeRepository,IRepository<UserBusinessType, Guid>,IRepository<UserBusinessType>,IReadOnlyRepository<UserBusinessType>,IReadOnlyBasicRepository<UserBusinessType>,IRepository,IBasicRepository<UserBusinessType>,
        IReadOnlyRepository<UserBusinessType, Guid>,IReadOnlyBasicRepository<UserBusinessType, Guid>,IBasicRepository<UserBusinessType, Guid>
    {
        public EfCoreUserBusinessTypeRepository(IDbContextProvider<ScheduleDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }

        public async Task<List<UserBusinessType>> GetListAsync(
            string filterText = null,
            string businessType = null,
            Guid? userId = null,
            int? frequencyMin = null,
            int? frequencyMax = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, businessType, userId, frequencyMin, frequencyMax);
            // A blank sorting uses UserBusinessTypeConsts.GetDefaultSorting(false). Other text is
            // parsed by System.Linq.Dynamic.Core, so "Frequency desc" lists the highest Frequency
            // first. PageBy then skips skipCount rows and takes maxResultCount.
            return await query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? UserBusinessTypeConsts.GetDefaultSorting(false) : sorting).PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        public async Task<long> GetCountAsync(
            string filterText = null,
            string businessType = null,
            Guid? userId = null,
            int? frequencyMin = null,
            int? frequencyMax = null,
            CancellationToken cancellationToken = default)
        {
            var query = ApplyFilter((await GetQueryableAsync()), filterText, businessType, userId, frequencyMin, frequencyMax);
            // Only filtering applies, so this total is unaffected by sorting or paging arguments.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        protected virtual IQueryable<UserBusinessType> ApplyFilter(
            IQueryable<UserBusinessType> query,
            string filterText,
            string businessType = null,
            Guid? userId = null,
            int? frequencyMin = null,
            int? frequencyMax = null)
        {
            // The Frequency bounds are inclusive and independent. frequencyMin 3 with frequencyMax
            // 5 keeps 3, 4 and 5, frequencyMin alone leaves the top open, and a min above the max
            // lets no row pass. filterText and businessType both substring-match BusinessType and
            // combine with AND.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.BusinessType.Contains(filterText))
                    .WhereIf(!string.IsNullOrWhiteSpace(businessType), e => e.BusinessType.Contains(businessType))
                    .WhereIf(userId != null, e => e.UserId == userId)
                    .WhereIf(frequencyMin.HasValue, e => e.Frequency >= frequencyMin.Value)
                    .WhereIf(frequencyMax.HasValue, e => e.Frequency <= frequencyMax.Value);
        }
    }
}
