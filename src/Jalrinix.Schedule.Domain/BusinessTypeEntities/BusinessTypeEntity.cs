/*
 * Holds a business type as a plain entity with a Guid key, in which every field except Name and
 * Key is declared nullable.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Schedule.BusinessTypeEntities;

/// <summary>业务类型</summary>
public class BusinessTypeEntity : Entity<Guid>
{
    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Key { get; set; }

    public string? Description { get; set; }

    public Guid? FileToken { get; set; }

    public int? BusinessLevel { get; set; }

    public bool? IsLogin { get; set; }

    public string? Url { get; set; }
}
