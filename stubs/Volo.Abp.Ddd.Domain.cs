// Stand-in for the ABP framework's domain layer (Volo.Abp.Ddd.Domain), which no package registry here serves:
// the entity base and the repository interfaces that this module's repositories list, with the one query a caller uses.
using System.Threading;
using System.Threading.Tasks;

namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity<TKey>
    {
        public virtual TKey Id { get; set; }
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository
    {
    }

    public interface IReadOnlyBasicRepository<TEntity> : IRepository where TEntity : class
    {
    }

    public interface IReadOnlyBasicRepository<TEntity, TKey> : IReadOnlyBasicRepository<TEntity> where TEntity : class
    {
        Task<TEntity?> FindAsync(TKey id, CancellationToken cancellationToken = default);
    }

    public interface IReadOnlyRepository<TEntity> : IReadOnlyBasicRepository<TEntity> where TEntity : class
    {
    }

    public interface IReadOnlyRepository<TEntity, TKey> : IReadOnlyRepository<TEntity>, IReadOnlyBasicRepository<TEntity, TKey> where TEntity : class
    {
    }

    public interface IBasicRepository<TEntity> : IReadOnlyBasicRepository<TEntity> where TEntity : class
    {
    }

    public interface IBasicRepository<TEntity, TKey> : IBasicRepository<TEntity>, IReadOnlyBasicRepository<TEntity, TKey> where TEntity : class
    {
    }

    public interface IRepository<TEntity> : IReadOnlyRepository<TEntity>, IBasicRepository<TEntity> where TEntity : class
    {
    }

    public interface IRepository<TEntity, TKey> : IRepository<TEntity>, IReadOnlyRepository<TEntity, TKey>, IBasicRepository<TEntity, TKey> where TEntity : class
    {
    }
}
