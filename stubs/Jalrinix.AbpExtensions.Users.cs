// Stand-in for the maker's own library Jalrinix.AbpExtensions (its users part), which no package registry serves:
// the user entity, its table mapping and its repository base, written from this module's callers.
using System;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Jalrinix.AbpExtensions.Users
{
    public class UserBase : Entity<Guid>
    {
        public string UserName { get; set; }
    }
}

namespace Jalrinix.AbpExtensions.Users.EntityFrameworkCore
{
    public static class JalrizoUserModelBuilderExtensions
    {
        public static void ConfigJalrizoUsers(this ModelBuilder builder, string prefix, string table)
        {
            builder.Entity<UserBase>(b =>
            {
                b.ToTable(prefix + table);
                b.ConfigureByConvention();
                b.Property(x => x.UserName).IsRequired().HasColumnName(nameof(UserBase.UserName));
            });
        }
    }

    public class EfCoreJalrizoUserRepository<TDbContext> : EfCoreRepository<TDbContext, UserBase, Guid>
        where TDbContext : IEfCoreDbContext
    {
        public EfCoreJalrizoUserRepository(IDbContextProvider<TDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
