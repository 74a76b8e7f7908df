/*
 * Defines the schedule entity, its status enum, the repository contract and a wrapper that carries
 * a schedule with its planning and participant. The entity holds one SchedulePlanning and one
 * ScheduleParticipant as navigation properties, and the wrapper repeats that trio for query
 * results. The repository offers plain list and count queries and navigation-property variants
 * that also take a planned-start range.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.Schedule.ScheduleParticipants;
using Jalrinix.Schedule.SchedulePlannings;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.Schedules;

/// <summary>排程</summary>
public class ScheduleEntity : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string? Description { get; set; }

    public Guid? UserId { get; set; }

    public DateTime CreateTime { get; set; }

    public ScheduleStatus Status { get; set; }

    public int Priority { get; set; }

    public string? Imei { get; set; }

    public SchedulePlanning SchedulePlanning { get; set; }

    public ScheduleParticipant ScheduleParticipant { get; set; }
}

public static class ScheduleConsts
{
    public static string GetDefaultSorting(bool withEntityName)
    {
        // With withEntityName true the text is "ScheduleEntity.CreateTime desc", whose prefix
        // matches the ScheduleEntity property of ScheduleWithNavigationProperties.
        return (withEntityName ? "ScheduleEntity." : string.Empty) + "CreateTime desc";
    }
}

public interface IScheduleRepository : IRepository<ScheduleEntity, Guid>
{
    Task<List<ScheduleWithNavigationProperties>> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// The navigation variants add planStartTimeMin and planStartTimeMax, fields that live on
    /// SchedulePlanning rather than on the schedule itself.
    /// </summary>
    Task<long> GetCountWithNavigationPropertiesAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        string imei = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        DateTime? planStartTimeMin = null,
        DateTime? planStartTimeMax = null,
        ScheduleStatus status = ScheduleStatus.进行中,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// status is not nullable and defaults to 进行中, so every call supplies a status value even when
    /// the caller passes none.
    /// </summary>
    Task<List<ScheduleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        string imei = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        DateTime? planStartTimeMin = null,
        DateTime? planStartTimeMax = null,
        ScheduleStatus status = ScheduleStatus.进行中,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<List<ScheduleEntity>> GetListAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        string imei = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        ScheduleStatus status = ScheduleStatus.进行中,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        string name = null,
        string description = null,
        Guid? userId = null,
        string imei = null,
        DateTime? createTimeMin = null,
        DateTime? createTimeMax = null,
        ScheduleStatus status = ScheduleStatus.进行中,
        CancellationToken cancellationToken = default);
}

public enum ScheduleStatus
{
    /// <summary>
    /// Starting at 1 leaves the default value 0 unnamed, so a ScheduleEntity whose Status was never
    /// set holds a value with no member name.
    /// </summary>
    进行中 = 1
}

/// <summary>
/// Groups a schedule with its planning and participant for the navigation-property queries; Program
/// reads the planned times from it.
/// </summary>
public class ScheduleWithNavigationProperties
{
    public ScheduleEntity ScheduleEntity { get; set; }

    public SchedulePlanning SchedulePlanning { get; set; }

    public ScheduleParticipant ScheduleParticipant { get; set; }
}
