/*
 * Pairs a user id with a schedule id, one participant per row, alongside a default-sort helper and
 * a repository interface for filtered paging and counting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleParticipants;

/// <summary>排程参与人</summary>
public class ScheduleParticipant : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid UserId { get; set; }

    public Guid ScheduleId { get; set; }
}

public static class ScheduleParticipantConsts
{
    /// <summary>
    /// Returns "ScheduleParticipant.ScheduleId asc" or "ScheduleId asc", so participants of the
    /// same schedule come out next to each other.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleParticipant." : string.Empty) + "ScheduleId asc";
    }
}

public interface IScheduleParticipantRepository : IRepository<ScheduleParticipant, Guid>
{
    /// <summary>
    /// The user and schedule filters are both nullable and default to null, and GetCountAsync
    /// repeats them.
    /// </summary>
    Task<List<ScheduleParticipant>> GetListAsync(
        string? filterText = null,
        Guid? userId = null,
        Guid? scheduleId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? userId = null,
        Guid? scheduleId = null,
        CancellationToken cancellationToken = default);
}
