// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which NuGet does not serve here: only the
// members that this project calls, written from those callers.
using System.Threading.Tasks;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain
{
    public class AbpDddDomainModule : AbpModule
    {
    }
}
namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity<TKey>
    {
        public virtual TKey Id { get; protected set; }
        protected Entity()
        {
        }
        protected Entity(TKey id)
        {
            Id = id;
        }
    }
}
namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class FullAuditedEntity<TKey> : Entities.Entity<TKey>
    {
        protected FullAuditedEntity()
        {
        }
        protected FullAuditedEntity(TKey id) : base(id)
        {
        }
    }
}
namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : Entities.Entity<TKey>
    {
        /// <summary>
        /// Adds the entity and saves it at once.
        /// </summary>
        Task<TEntity> InsertAsync(TEntity entity);
        /// <summary>
        /// Saves the changes made to the entity at once.
        /// </summary>
        Task<TEntity> UpdateAsync(TEntity entity);
    }
}
