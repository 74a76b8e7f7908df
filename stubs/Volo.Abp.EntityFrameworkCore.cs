// Stand-in for the ABP framework's EF Core integration (Volo.Abp.EntityFrameworkCore), which no package registry here
// serves: the DbContext base, the DbContext provider, the repository base and ConfigureByConvention, handing the work to EF Core.
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IEfCoreDbContext
    {
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
    }

    public abstract class AbpDbContext<TDbContext> : DbContext, IEfCoreDbContext where TDbContext : DbContext
    {
        protected AbpDbContext(DbContextOptions<TDbContext> options)
            : base(options)
        {
        }
    }

    public interface IDbContextProvider<TDbContext> where TDbContext : IEfCoreDbContext
    {
        Task<TDbContext> GetDbContextAsync();
    }

    /// <summary>Hands one given DbContext to the repositories, as ABP's unit of work would hand the current one.</summary>
    public class DbContextProvider<TDbContext> : IDbContextProvider<TDbContext> where TDbContext : IEfCoreDbContext
    {
        private readonly TDbContext _dbContext;

        public DbContextProvider(TDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Task<TDbContext> GetDbContextAsync()
        {
            return Task.FromResult(_dbContext);
        }
    }
}

namespace Volo.Abp.EntityFrameworkCore.Modeling
{
    public static class AbpEntityTypeBuilderExtensions
    {
        /// <summary>Maps what the entity base brings: the Id of an Entity&lt;TKey&gt; is the key.</summary>
        public static void ConfigureByConvention(this EntityTypeBuilder b)
        {
            b.HasKey(nameof(Entity<object>.Id));
        }
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>
        where TDbContext : IEfCoreDbContext
        where TEntity : class
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        protected DbSet<TEntity> DbSet => GetDbSetAsync().GetAwaiter().GetResult();

        protected virtual Task<TDbContext> GetDbContextAsync()
        {
            return _dbContextProvider.GetDbContextAsync();
        }

        protected virtual async Task<DbSet<TEntity>> GetDbSetAsync()
        {
            return (await GetDbContextAsync()).Set<TEntity>();
        }

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            return await GetDbSetAsync();
        }

        protected virtual CancellationToken GetCancellationToken(CancellationToken preferredValue = default)
        {
            return preferredValue;
        }

        public virtual async Task<TEntity?> FindAsync(TKey id, CancellationToken cancellationToken = default)
        {
            return await (await GetDbSetAsync()).FindAsync(new object?[] { id }, GetCancellationToken(cancellationToken));
        }
    }
}
