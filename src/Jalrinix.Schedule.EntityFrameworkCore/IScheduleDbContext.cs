/*
 * Marks the schedule database context, which exposes only the Set<TEntity>() it inherits.
 */
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Schedule.EntityFrameworkCore;

public interface IScheduleDbContext : IEfCoreDbContext
{
}
