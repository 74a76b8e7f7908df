using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Schedule.EntityFrameworkCore;

[ConnectionStringName("Schedule")]
public interface IScheduleDbContext : IEfCoreDbContext
{
}
