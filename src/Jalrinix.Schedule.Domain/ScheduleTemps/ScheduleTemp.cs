/*
 * Defines schedule templates, their links to business records and their work-item templates, each
 * child pointing back to a template through ScheduleTempId. Three static helpers build default
 * sort strings, optionally qualified with the entity name. Three repository interfaces declare
 * filtered, paged list queries and matching count queries over these entities. The template
 * repository can also return each template paired with a UserBase record.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.AbpExtensions.Users;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleTemps;

/// <summary>排程模板</summary>
public class ScheduleTemp : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public Guid UserId { get; set; }

    public DateTime CreateTime { get; set; }

    public string? Url { get; set; }
}

/// <summary>排程模板关联业务</summary>
public class ScheduleBusinessTemp : Entity<Guid>
{
    public Guid ScheduleTempId { get; set; }

    /// <summary>
    /// BusinessType is non-nullable text while BusinessId may be null, so a row can name a kind of
    /// business without pointing at one record.
    /// </summary>
    public string BusinessType { get; set; }

    public Guid? BusinessId { get; set; }
}

/// <summary>工作事项模板</summary>
public class WorkItemTemp : Entity<Guid>
{
    public string Name { get; set; }

    public string Description { get; set; }

    public Guid ScheduleTempId { get; set; }

    public string BusinessType { get; set; }

    public Guid? BusinessId { get; set; }
}

public static class ScheduleTempConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // With true this yields "ScheduleTemp.CreateTime desc", and with false it yields
        // "CreateTime desc". Either way the newest templates come first.
        return (withEntityName ? "ScheduleTemp." : string.Empty) + "CreateTime desc";
    }
}

public static class ScheduleBusinessTempConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Yields "ScheduleBusinessTemp.BusinessType asc" or "BusinessType asc", which sorts
        // alphabetically by business type.
        return (withEntityName ? "ScheduleBusinessTemp." : string.Empty) + "BusinessType asc";
    }
}

public static class WorkItemTempConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // Yields "WorkItemTemp.Name asc" or "Name asc", which sorts alphabetically by name.
        return (withEntityName ? "WorkItemTemp." : string.Empty) + "Name asc";
    }
}

public interface IScheduleTempRepository : IRepository<ScheduleTemp, Guid>
{
    /// <summary>
    /// Although it looks up a single id, this returns a list, so callers must handle an empty
    /// result or more than one entry.
    /// </summary>
    Task<List<ScheduleTempWithNavigationProperties>> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// If paging is left at its defaults (maxResultCount int.MaxValue, skipCount 0), every match is
    /// requested in one page. createTimeMin and createTimeMax give a range on CreateTime.
    /// </summary>
    Task<List<ScheduleTempWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<List<ScheduleTemp>> GetListAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filter parameters as the list methods but no sorting or paging. A caller can
    /// therefore pass identical filters to get the total behind a paged list.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        CancellationToken cancellationToken = default);
}

public interface IScheduleBusinessTempRepository : IRepository<ScheduleBusinessTemp, Guid>
{
    Task<List<ScheduleBusinessTemp>> GetListAsync(
        string filterText = null,
        Guid? scheduleTempId = null,
        string businessType = null,
        Guid? businessId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        Guid? scheduleTempId = null,
        string businessType = null,
        Guid? businessId = null,
        CancellationToken cancellationToken = default);
}

public interface IWorkItemTempRepository : IRepository<WorkItemTemp, Guid>
{
    Task<List<WorkItemTemp>> GetListAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? scheduleTempId = null,
        string businessType = null,
        Guid? businessId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? scheduleTempId = null,
        string businessType = null,
        Guid? businessId = null,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// Carries a template together with a UserBase, as returned by the navigation-property queries.
/// </summary>
public class ScheduleTempWithNavigationProperties
{
    public ScheduleTemp ScheduleTemp { get; set; }

    public UserBase User { get; set; }
}
