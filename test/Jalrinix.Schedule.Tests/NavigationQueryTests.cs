/*
 * Checks the queries that return schedules, work items and schedule templates joined with their
 * related rows, plus the user repository, against a fresh SQLite database for each test. The
 * constructor seeds two users and two schedules that every test reads: _shared, owned by _owner
 * with _guest as participant and a planning that starts at Day+1, and _device, which has no user
 * but has an IMEI and a planning that starts at Day+5. Each test builds its repository over
 * Provider, so every query runs on the one Db context that Add saves to and then clears.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalrinix.AbpExtensions.Users;
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.Schedule.ScheduleParticipants;
using Jalrinix.Schedule.SchedulePlannings;
using Jalrinix.Schedule.Schedules;
using Jalrinix.Schedule.ScheduleTemps;
using Jalrinix.Schedule.WorkItems;
using Volo.Abp.EntityFrameworkCore;
using Xunit;

namespace Jalrinix.Schedule.Tests;

public class NavigationQueryTests : ScheduleDatabase
{
    private static readonly DateTime Day = new(2026, 12, 1);
    private readonly UserBase _owner = new() { Id = Guid.NewGuid(), UserName = "owner" };
    private readonly UserBase _guest = new() { Id = Guid.NewGuid(), UserName = "guest" };
    private readonly ScheduleEntity _shared, _device;

    public NavigationQueryTests()
    {
        _shared = new ScheduleEntity
        {
            Id = Guid.NewGuid(), Name = "shared", UserId = _owner.Id, CreateTime = Day, Status = ScheduleStatus.进行中,
            SchedulePlanning = new SchedulePlanning { Id = Guid.NewGuid(), PlanStartTime = Day.AddDays(1) },
            ScheduleParticipant = new ScheduleParticipant { Id = Guid.NewGuid(), UserId = _guest.Id }
        };
        _device = new ScheduleEntity
        {
            Id = Guid.NewGuid(), Name = "device", Imei = "imei-1", CreateTime = Day.AddDays(1), Status = ScheduleStatus.进行中,
            SchedulePlanning = new SchedulePlanning { Id = Guid.NewGuid(), PlanStartTime = Day.AddDays(5) }
        };
        // Add clears tracking after saving, so the nested planning and participant are read back
        // from their tables and not from the objects built here.
        Add(_owner, _guest, _shared, _device);
    }

    [Fact]
    public async Task Schedules_come_with_their_planning_and_participant_filtered_on_the_plan_start()
    {
        var repository = new EfCoreScheduleRepository(Provider);

        var byId = Assert.Single(await repository.GetWithNavigationPropertiesAsync(_shared.Id));
        Assert.Equal(Day.AddDays(1), byId.SchedulePlanning.PlanStartTime);
        Assert.Equal(_guest.Id, byId.ScheduleParticipant.UserId);

        // A lower bound of Day+2 lets only _device's planning (Day+5) through and drops _shared's
        // (Day+1); _device has no participant, so that navigation comes back null and the row is
        // still returned.
        var later = await repository.GetListWithNavigationPropertiesAsync(planStartTimeMin: Day.AddDays(2));
        Assert.Equal(_device.Id, Assert.Single(later).ScheduleEntity.Id);
        Assert.Null(later[0].ScheduleParticipant);
        // An upper bound of Day+2 keeps only _shared's Day+1 planning, so the count is 1.
        Assert.Equal(1, await repository.GetCountWithNavigationPropertiesAsync(planStartTimeMax: Day.AddDays(2)));
        // The token is already cancelled when the call starts; ThrowsAnyAsync also accepts derived
        // exceptions such as TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
            repository.GetCountWithNavigationPropertiesAsync(cancellationToken: new CancellationToken(true)));

        var all = await repository.GetListWithNavigationPropertiesAsync();
        // With no sorting given, the expected order puts _device (created Day+1) ahead of _shared
        // (created Day).
        Assert.Equal(new[] { _device.Id, _shared.Id }, all.Select(x => x.ScheduleEntity.Id));
    }

    [Fact]
    public async Task A_user_finds_schedules_they_own_or_take_part_in_and_the_imei_counts_only_without_a_user()
    {
        var repository = new EfCoreScheduleRepository(Provider);

        // The owner matches through the schedule's UserId and the guest through the participant
        // row; in both cases the IMEI is passed, yet _device, which carries only that IMEI, is not
        // returned.
        foreach (var user in new[] { _owner.Id, _guest.Id })
        {
            var found = await repository.GetListWithNavigationPropertiesAsync(userId: user, imei: "imei-1");
            Assert.Equal(_shared.Id, Assert.Single(found).ScheduleEntity.Id);
            Assert.Equal(1, await repository.GetCountWithNavigationPropertiesAsync(userId: user, imei: "imei-1"));
        }

        // Without a user the IMEI filter applies and picks _device alone, since _shared has no
        // IMEI.
        var byDevice = await repository.GetListWithNavigationPropertiesAsync(imei: "imei-1");
        Assert.Equal(_device.Id, Assert.Single(byDevice).ScheduleEntity.Id);
        Assert.Empty(await repository.GetListWithNavigationPropertiesAsync(userId: Guid.NewGuid()));
    }

    [Fact]
    public async Task Work_items_come_with_their_schedule_and_user()
    {
        var mine = new WorkItem { Id = Guid.NewGuid(), Name = "mine", ScheduleId = _shared.Id, UserId = _owner.Id, CreateTime = Day };
        // strange points at a user id that has no row in the users table, so its User navigation
        // is expected to be null while the work item itself still comes back.
        var strange = new WorkItem { Id = Guid.NewGuid(), Name = "strange", ScheduleId = _device.Id, UserId = Guid.NewGuid(), CreateTime = Day.AddDays(1) };
        Add(mine, strange);
        var repository = new EfCoreWorkItemRepository(Provider);

        var withUser = await repository.GetWithNavigationPropertiesAsync(mine.Id);
        Assert.Equal(_shared.Id, withUser.Schedule.Id);
        Assert.Equal("owner", withUser.User.UserName);

        var onDevice = Assert.Single(await repository.GetListWithNavigationPropertiesByScheduleIdAsync(_device.Id));
        Assert.Equal(strange.Id, onDevice.WorkItem.Id);
        Assert.Equal("device", onDevice.Schedule.Name);
        Assert.Null(onDevice.User);

        var all = await repository.GetListWithNavigationPropertiesAsync();
        Assert.Equal(new[] { strange.Id, mine.Id }, all.Select(x => x.WorkItem.Id));
    }

    [Fact]
    public async Task Schedule_templates_come_once_with_their_user_whatever_business_templates_they_link()
    {
        var ownerTemplate = new ScheduleTemp { Id = Guid.NewGuid(), Name = "a", Description = "a", UserId = _owner.Id, CreateTime = Day };
        var guestTemplate = new ScheduleTemp { Id = Guid.NewGuid(), Name = "b", Description = "b", UserId = _guest.Id, CreateTime = Day };
        // Two business templates link to ownerTemplate, yet the assertions below expect it once in
        // the result and a count of 1, not one entry per link.
        Add(ownerTemplate, guestTemplate,
            new ScheduleBusinessTemp { ScheduleTempId = ownerTemplate.Id, BusinessType = "order" },
            new ScheduleBusinessTemp { ScheduleTempId = ownerTemplate.Id, BusinessType = "stock" });
        var repository = new EfCoreScheduleTempRepository(Provider);

        Assert.Equal("owner", Assert.Single(await repository.GetWithNavigationPropertiesAsync(ownerTemplate.Id)).User.UserName);

        var guests = await repository.GetListWithNavigationPropertiesAsync(userId: _guest.Id);
        Assert.Equal(guestTemplate.Id, Assert.Single(guests).ScheduleTemp.Id);
        Assert.Equal("guest", guests[0].User.UserName);
        Assert.Equal(guestTemplate.Id, Assert.Single(await repository.GetListAsync(name: "b")).Id);
        Assert.Equal(1, await repository.GetCountAsync(userId: _owner.Id));
    }

    [Fact]
    public async Task The_user_repository_finds_a_user_by_id_through_the_module_context()
    {
        // Db is handed over as IScheduleDbContext, so the user repository reaches the users table
        // through the module's context interface.
        var repository = new HdUserEfCoreRepository(new DbContextProvider<IScheduleDbContext>(Db));

        Assert.Equal("guest", (await repository.FindAsync(_guest.Id)).UserName);
        // An id with no row gives null, not an exception.
        Assert.Null(await repository.FindAsync(Guid.NewGuid()));
    }
}
