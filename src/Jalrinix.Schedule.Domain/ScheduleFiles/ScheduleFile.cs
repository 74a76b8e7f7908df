/*
 * Attaches a file token to a schedule as a plain entity, with a sort helper and a repository
 * interface that pages and counts by schedule and file token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Schedule.ScheduleFiles;

/// <summary>排程文件</summary>
public class ScheduleFile : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public Guid ScheduleId { get; set; }

    public Guid FileToken { get; set; }
}

public static class ScheduleFileConsts
{
    /// <summary>
    /// Returns "ScheduleFile.ScheduleId asc" when withEntityName is true and "ScheduleId asc"
    /// otherwise, so files of one schedule sort next to each other.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName)
    {
        return (withEntityName ? "ScheduleFile." : string.Empty) + "ScheduleId asc";
    }
}

public interface IScheduleFileRepository : IRepository<ScheduleFile, Guid>
{
    /// <summary>
    /// maxResultCount defaults to int.MaxValue and skipCount to 0, so a call that omits them asks
    /// for every match.
    /// </summary>
    Task<List<ScheduleFile>> GetListAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        Guid? fileToken = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? scheduleId = null,
        Guid? fileToken = null,
        CancellationToken cancellationToken = default);
}
