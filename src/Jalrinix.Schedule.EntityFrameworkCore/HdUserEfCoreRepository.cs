/*
 * Points the user-extensions library's generic user repository at IScheduleDbContext, so user
 * queries run against whichever context implements that interface.
 */
using Jalrinix.AbpExtensions.Users.EntityFrameworkCore;
using Jalrinix.Schedule.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore;

using System.Linq.Dynamic.Core;

using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Schedule.EntityFrameworkCore;

public class HdUserEfCoreRepository : EfCoreJalrizoUserRepository<IScheduleDbContext>
{
    public HdUserEfCoreRepository(IDbContextProvider<IScheduleDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }
}
