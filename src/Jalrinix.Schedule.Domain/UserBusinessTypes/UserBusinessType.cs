/*
 * Pairs a user id with a business type string and an int Frequency. The sort helper puts the
 * highest Frequency first, and the repository interface filters by type, user and a Frequency
 * Min/Max pair.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.UserBusinessTypes;

/// <summary>用户业务类型</summary>
public class UserBusinessType : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public string BusinessType { get; set; }

    public Guid UserId { get; set; }

    public int Frequency { get; set; }
}

public static class UserBusinessTypeConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Returns "UserBusinessType.Frequency desc" or "Frequency desc"; a row with Frequency 5
        // comes before one with 2.
        return (withEntityName ? "UserBusinessType." : string.Empty) + "Frequency desc";
    }
}

public interface IUserBusinessTypeRepository : IRepository<UserBusinessType, Guid>
{
    Task<List<UserBusinessType>> GetListAsync(
        string filterText = null,
        string businessType = null,
        Guid? userId = null,
        int? frequencyMin = null,
        int? frequencyMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Same filters as GetListAsync without sorting and paging, so the count agrees with the pages.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
        string businessType = null,
        Guid? userId = null,
        int? frequencyMin = null,
        int? frequencyMax = null,
        CancellationToken cancellationToken = default);
}
