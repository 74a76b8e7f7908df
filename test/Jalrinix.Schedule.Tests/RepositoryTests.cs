/*
 * Exercises the plain list and count queries of each repository, seeding only the rows a case
 * needs into a fresh in-memory SQLite database for each test. Most asserts go through Expect,
 * which pairs a list from one filter with a count from another filter that must pick the same
 * rows, so each line checks two filters at once. Rows are built at fixed offsets from Day, so
 * every time range and the default order can be traced by hand. The text filters used here match
 * on part of a value, the ranges tested include both bounds, and the default lists checked here
 * come back newest first by CreateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.Schedule.ScheduleBusinesses;
using Jalrinix.Schedule.ScheduleCycles;
using Jalrinix.Schedule.ScheduleFiles;
using Jalrinix.Schedule.ScheduleGenerationInstances;
using Jalrinix.Schedule.ScheduleLabels;
using Jalrinix.Schedule.ScheduleParticipants;
using Jalrinix.Schedule.SchedulePlannings;
using Jalrinix.Schedule.ScheduleRemindConfigs;
using Jalrinix.Schedule.ScheduleReminds;
using Jalrinix.Schedule.Schedules;
using Jalrinix.Schedule.ScheduleTemps;
using Jalrinix.Schedule.ScheduleTempUses;
using Jalrinix.Schedule.UserBusinessTypes;
using Jalrinix.Schedule.WorkItemBusinesses;
using Jalrinix.Schedule.WorkItemFiles;
using Jalrinix.Schedule.WorkItemLabels;
using Jalrinix.Schedule.WorkItemParticipants;
using Jalrinix.Schedule.WorkItems;
using Volo.Abp.Domain.Entities;
using Xunit;

namespace Jalrinix.Schedule.Tests;

/// <summary>The list and count queries of each repository, and the rules they rest on.</summary>
public class RepositoryTests : ScheduleDatabase
{
    private static readonly DateTime Day = new(2026, 12, 1);
    /// <summary>
    /// These ids are static, so every test shares them; each test still gets its own empty
    /// database, because xUnit builds a new class instance, and with it a new connection, for each
    /// test.
    /// </summary>
    private static readonly Guid Ann = Guid.NewGuid(), Ben = Guid.NewGuid();

    /// <summary>
    /// Ids are compared in order, so a list with the right rows in the wrong order fails; count
    /// comes from a separate query and must equal the number of expected rows.
    /// </summary>
    private static void Expect<T>(List<T> list, long count, params T[] expected) where T : Entity<Guid>
    {
        Assert.Equal(expected.Select(x => x.Id), list.Select(x => x.Id));
        Assert.Equal(expected.Length, count);
    }

    /// <summary>
    /// Description is the name plus " notes", so a test can filter on description apart from name;
    /// day shifts CreateTime away from Day, and that sets the default order.
    /// </summary>
    private static ScheduleEntity NewSchedule(string name, Guid? userId = null, string imei = null, ScheduleStatus status = ScheduleStatus.进行中, int day = 0) =>
        new() { Id = Guid.NewGuid(), Name = name, Description = name + " notes", UserId = userId, Imei = imei, Status = status, CreateTime = Day.AddDays(day) };

    [Fact]
    public async Task Schedules_filter_on_text_name_and_description()
    {
        ScheduleEntity review = NewSchedule("review"), backup = NewSchedule("backup", day: 1);
        Add(review, backup);
        var repository = new EfCoreScheduleRepository(Provider);

        // filterText "backup" finds backup alone.
        Expect(await repository.GetListAsync(filterText: "backup"), await repository.GetCountAsync(filterText: "backup"), backup);
        // "rev" matches part of review's name, and the description "review notes" gives the count
        // of 1.
        Expect(await repository.GetListAsync(name: "rev"), await repository.GetCountAsync(description: "review notes"), review);
        // With no filters, backup (day 1) comes before review (day 0).
        Expect(await repository.GetListAsync(), await repository.GetCountAsync(), backup, review);
    }

    [Fact]
    public async Task Without_a_status_only_schedules_in_progress_come_back_and_default_lists_all()
    {
        // other takes the enum's default value, which the first expectation needs to differ from
        // ScheduleStatus.进行中.
        ScheduleEntity running = NewSchedule("running"), other = NewSchedule("other", status: default, day: 1);
        Add(running, other);
        var repository = new EfCoreScheduleRepository(Provider);

        // With status left out, only running comes back, both in the plain list and in the count
        // with navigation properties.
        Expect(await repository.GetListAsync(), await repository.GetCountWithNavigationPropertiesAsync(), running);
        // Passing default explicitly lifts that restriction and returns both rows, other (day 1)
        // first.
        Expect(await repository.GetListAsync(status: default), await repository.GetCountWithNavigationPropertiesAsync(status: default), other, running);
    }

    [Fact]
    public async Task The_imei_filters_schedules_and_work_items_only_when_no_user_is_given()
    {
        ScheduleEntity annSchedule = NewSchedule("ann", Ann), device = NewSchedule("device", imei: "imei-1");
        var annItem = new WorkItem { Name = "ann", UserId = Ann, CreateTime = Day };
        var deviceItem = new WorkItem { Name = "device", Imei = "imei-1", CreateTime = Day };
        Add(annSchedule, device, annItem, deviceItem);
        var schedules = new EfCoreScheduleRepository(Provider);
        var workItems = new EfCoreWorkItemRepository(Provider);

        // Given Ann and the IMEI, only Ann's schedule comes back; device carries the IMEI but is
        // not returned, because the IMEI is not applied once a user is given.
        Expect(await schedules.GetListAsync(userId: Ann, imei: "imei-1"), await schedules.GetCountAsync(userId: Ann, imei: "imei-1"), annSchedule);
        // Without a user the IMEI picks device alone.
        Expect(await schedules.GetListAsync(imei: "imei-1"), await schedules.GetCountAsync(imei: "imei-1"), device);
        // Work items follow the same rule as schedules.
        Expect(await workItems.GetListAsync(userId: Ann, imei: "imei-1"), await workItems.GetCountAsync(userId: Ann, imei: "imei-1"), annItem);
        Expect(await workItems.GetListAsync(imei: "imei-1"), await workItems.GetCountAsync(imei: "imei-1"), deviceItem);
    }

    [Fact]
    public async Task An_explicit_sorting_is_honoured_and_skip_and_max_page_the_rows()
    {
        ScheduleEntity a = NewSchedule("a", day: 2), b = NewSchedule("b", day: 1), c = NewSchedule("c");
        Add(a, b, c);
        var repository = new EfCoreScheduleRepository(Provider);

        // Sorted by name the rows run a, b, c, whatever their CreateTime; skipping 1 and taking 2
        // leaves b and c.
        Assert.Equal(new[] { b.Id, c.Id }, (await repository.GetListAsync(sorting: "Name asc", skipCount: 1, maxResultCount: 2)).Select(x => x.Id));
        // On the joined result the sort key is a path through the ScheduleEntity member; Name desc
        // gives c, b, a, and skipping 1 and taking 1 leaves b.
        var page = await repository.GetListWithNavigationPropertiesAsync(sorting: "ScheduleEntity.Name desc", skipCount: 1, maxResultCount: 1);
        Assert.Equal(b.Id, Assert.Single(page).ScheduleEntity.Id);
    }

    [Fact]
    public async Task Work_items_filter_on_schedule_completion_and_user()
    {
        // These are bare ids; no schedule rows are saved for them.
        Guid first = Guid.NewGuid(), second = Guid.NewGuid();
        var done = new WorkItem { Name = "done", ScheduleId = first, IsCompleted = true, CompletedTime = Day, UserId = Ann, CreateTime = Day };
        var open = new WorkItem { Name = "open", ScheduleId = second, UserId = Ben, CreateTime = Day.AddDays(1) };
        Add(done, open);
        var repository = new EfCoreWorkItemRepository(Provider);

        // isCompleted true picks done, and the count on first's schedule id agrees.
        Expect(await repository.GetListAsync(isCompleted: true), await repository.GetCountAsync(scheduleId: first), done);
        // userId Ben and isCompleted false both pick open, which has no CompletedTime set.
        Expect(await repository.GetListAsync(userId: Ben), await repository.GetCountAsync(isCompleted: false), open);
        // open (Day+1) comes before done (Day).
        Expect(await repository.GetListAsync(), await repository.GetCountAsync(), open, done);
    }

    [Fact]
    public async Task Plannings_filter_on_time_ranges_and_are_found_by_schedule()
    {
        ScheduleEntity first = NewSchedule("first"), second = NewSchedule("second");
        var early = new SchedulePlanning { ScheduleId = first.Id, PlanStartTime = Day, PlanEndTime = Day.AddHours(1), ActualStartTime = Day };
        var late = new SchedulePlanning { ScheduleId = second.Id, PlanStartTime = Day.AddDays(1), PlanEndTime = Day.AddDays(2), ActualEndTime = Day.AddDays(2) };
        // Only the schedules are passed to Add; the plannings reach the database through these
        // navigations.
        first.SchedulePlanning = early;
        second.SchedulePlanning = late;
        Add(first, second);
        var repository = new EfCoreSchedulePlanningRepository(Provider);

        // planEndTimeMin Day+1 drops early, which ends at Day plus one hour; only late has an
        // ActualEndTime, and the count of 1 under an upper bound of Day+3 expects early's unset
        // value not to match.
        Expect(await repository.GetListAsync(planEndTimeMin: Day.AddDays(1)), await repository.GetCountAsync(actualEndTimeMax: Day.AddDays(3)), late);
        // planStartTimeMax Day keeps early, whose start equals Day, so the upper bound is
        // inclusive; actualStartTimeMin Day likewise keeps early only.
        Expect(await repository.GetListAsync(planStartTimeMax: Day), await repository.GetCountAsync(actualStartTimeMin: Day), early);
        // The planning is found by its ScheduleId, second's id, not by its own Id.
        Assert.Equal(late.Id, (await repository.FindByScheduleAsync(second.Id)).Id);
    }

    [Fact]
    public async Task Remind_configs_are_listed_and_found_by_schedule_with_and_without_a_user()
    {
        var schedule = Guid.NewGuid();
        var anyone = new ScheduleRemindConfig { ScheduleId = schedule, RemindRule = "daily", CreateTime = Day };
        var bens = new ScheduleRemindConfig { ScheduleId = schedule, RemindRule = "hourly", UserId = Ben, CreateTime = Day.AddDays(1) };
        var elsewhere = new ScheduleRemindConfig { ScheduleId = Guid.NewGuid(), RemindRule = "daily", UserId = Ben, CreateTime = Day };
        Add(anyone, bens, elsewhere);
        var repository = new EfCoreScheduleRemindConfigRepository(Provider);

        // "hour" matches part of "hourly", and only bens was created on Day+1.
        Expect(await repository.GetListAsync(remindRule: "hour"), await repository.GetCountAsync(createTimeMin: Day.AddDays(1)), bens);
        // With Ben given, anyone, which has no user, is left out of the schedule's list, and
        // elsewhere is left out by its schedule.
        Expect(await repository.GetListByScheduleAsync(schedule, Ben), 1, bens);
        Assert.Equal(bens.Id, (await repository.FindAsync(schedule, Ben)).Id);
        // Without a user both configs of the schedule come back, and elsewhere is still excluded.
        Assert.Equal(2, (await repository.GetListByScheduleAsync(schedule)).Count);
        // Only the ScheduleId is checked, since either config of the schedule would pass.
        Assert.Equal(schedule, (await repository.FindAsync(schedule)).ScheduleId);
        // Ann owns no config, and anyone's missing user is not taken as a match, so the result is
        // null.
        Assert.Null(await repository.FindAsync(schedule, Ann));
    }

    [Fact]
    public async Task Reminds_filter_on_ranges_that_include_their_bounds()
    {
        var first = new ScheduleRemind { RemindConfigId = Guid.NewGuid(), RemindTime = Day, Type = 1, UserId = Ann, Status = 1, Result = 0 };
        var second = new ScheduleRemind { RemindConfigId = Guid.NewGuid(), RemindTime = Day.AddDays(1), Type = 2, UserId = Ben, Status = 2, Result = 1 };
        Add(first, second);
        var repository = new EfCoreScheduleRemindRepository(Provider);

        // A minimum and maximum both equal to Day still keep first, whose RemindTime is Day; the
        // same holds for a type range of 1 to 1.
        Expect(await repository.GetListAsync(remindTimeMin: Day, remindTimeMax: Day), await repository.GetCountAsync(typeMin: 1, typeMax: 1), first);
        // A status range of 2 to 2 and a result range of 1 to 1 each select second only.
        Expect(await repository.GetListAsync(statusMin: 2, statusMax: 2), await repository.GetCountAsync(resultMin: 1, resultMax: 1), second);
        // remindConfigId is a fresh id with no config row behind it, and the filter still finds
        // first by it.
        Expect(await repository.GetListAsync(userId: Ann), await repository.GetCountAsync(remindConfigId: first.RemindConfigId), first);
    }

    [Fact]
    public async Task User_business_types_filter_on_a_frequency_range_that_includes_its_bounds()
    {
        var rare = new UserBusinessType { BusinessType = "order", UserId = Ann, Frequency = 1 };
        var often = new UserBusinessType { BusinessType = "stock", UserId = Ann, Frequency = 9 };
        Add(rare, often);
        var repository = new EfCoreUserBusinessTypeRepository(Provider);

        // frequencyMin 9 keeps often, whose Frequency is exactly 9, and the range 9 to 9 counts it
        // once.
        Expect(await repository.GetListAsync(frequencyMin: 9), await repository.GetCountAsync(frequencyMin: 9, frequencyMax: 9), often);
        // frequencyMax 1 keeps rare, and "ord" matches part of "order".
        Expect(await repository.GetListAsync(frequencyMax: 1), await repository.GetCountAsync(businessType: "ord"), rare);
        // Both rows belong to Ann; the expected order is often, then rare.
        Expect(await repository.GetListAsync(userId: Ann), await repository.GetCountAsync(userId: Ann), often, rare);
    }

    [Fact]
    public async Task Schedule_cycles_and_generation_instances_filter_on_cycle_schedule_and_time()
    {
        Guid schedule = Guid.NewGuid(), cycleId = Guid.NewGuid();
        var daily = new ScheduleCycle { Cron = "0 0 * * *", CreateTime = Day, ScheduleId = schedule, UserId = Ann };
        var weekly = new ScheduleCycle { Cron = "0 0 * * 1", CreateTime = Day.AddDays(1), ScheduleId = Guid.NewGuid() };
        var made = new ScheduleGenerationInstance { ScheduleId = schedule, ScheduleCycleId = cycleId, CreateTime = Day };
        var other = new ScheduleGenerationInstance { ScheduleId = schedule, ScheduleCycleId = Guid.NewGuid(), CreateTime = Day.AddDays(1) };
        Add(daily, weekly, made, other);
        var cycles = new EfCoreScheduleCycleRepository(Provider);
        var instances = new EfCoreScheduleGenerationInstanceRepository(Provider);

        // "* * 1" is part of weekly's "0 0 * * 1" but not of daily's "0 0 * * *", and only weekly
        // was created on Day+1.
        Expect(await cycles.GetListAsync(cron: "* * 1"), await cycles.GetCountAsync(createTimeMin: Day.AddDays(1)), weekly);
        Expect(await cycles.GetListAsync(scheduleId: schedule), await cycles.GetCountAsync(userId: Ann), daily);
        // cycleId is not the Id of either cycle, so this filter works on the stored
        // ScheduleCycleId alone; createTimeMax Day keeps made and drops other at Day+1.
        Expect(await instances.GetListAsync(scheduleCycleId: cycleId), await instances.GetCountAsync(createTimeMax: Day), made);
        // Both instances share the schedule; other, created Day+1, comes first.
        Expect(await instances.GetListAsync(scheduleId: schedule), await instances.GetCountAsync(scheduleId: schedule), other, made);
    }

    [Fact]
    public async Task Schedule_businesses_files_labels_and_participants_filter_on_their_fields()
    {
        ScheduleEntity first = NewSchedule("first"), second = NewSchedule("second");
        Guid token = Guid.NewGuid();
        var order = new ScheduleBusiness { ScheduleId = first.Id, BusinessType = "order" };
        var stock = new ScheduleBusiness { ScheduleId = second.Id, BusinessType = "stock" };
        var file = new ScheduleFile { ScheduleId = first.Id, FileToken = token };
        var otherFile = new ScheduleFile { ScheduleId = second.Id, FileToken = Guid.NewGuid() };
        var urgent = new ScheduleLabel { ScheduleId = first.Id, Label = "urgent" };
        var later = new ScheduleLabel { ScheduleId = second.Id, Label = "later" };
        var ann = new ScheduleParticipant { ScheduleId = first.Id, UserId = Ann };
        var ben = new ScheduleParticipant { ScheduleId = second.Id, UserId = Ben };
        // The ScheduleId values of the child rows point at the two schedules saved in the same
        // call.
        Add(first, second, order, stock, file, otherFile, urgent, later, ann, ben);

        var businesses = new EfCoreScheduleBusinessRepository(Provider);
        // "sto" matches part of "stock", and the free-text filter finds the same row.
        Expect(await businesses.GetListAsync(businessType: "sto"), await businesses.GetCountAsync(filterText: "stock"), stock);
        var files = new EfCoreScheduleFileRepository(Provider);
        // file and otherFile differ in both token and schedule, so either filter alone isolates
        // file.
        Expect(await files.GetListAsync(fileToken: token), await files.GetCountAsync(scheduleId: first.Id), file);
        var labels = new EfCoreScheduleLabelRepository(Provider);
        Expect(await labels.GetListAsync(label: "urg"), await labels.GetCountAsync(scheduleId: first.Id), urgent);
        var participants = new EfCoreScheduleParticipantRepository(Provider);
        Expect(await participants.GetListAsync(userId: Ben), await participants.GetCountAsync(scheduleId: second.Id), ben);
    }

    [Fact]
    public async Task Work_item_files_labels_participants_and_businesses_filter_on_their_fields()
    {
        Guid item = Guid.NewGuid(), token = Guid.NewGuid(), business = Guid.NewGuid();
        var file = new WorkItemFile { WorkItemId = item, FileToken = token };
        var otherFile = new WorkItemFile { WorkItemId = Guid.NewGuid(), FileToken = Guid.NewGuid() };
        var urgent = new WorkItemLabel { WorkItemId = item, Label = "urgent" };
        var later = new WorkItemLabel { WorkItemId = Guid.NewGuid(), Label = "later" };
        var ann = new WorkItemParticipant { WorkItemId = item, UserId = Ann };
        var ben = new WorkItemParticipant { WorkItemId = Guid.NewGuid(), UserId = Ben };
        var order = new WorkItemBusiness { WorkItemId = item, BusinessType = "order", BusinessId = business };
        var stock = new WorkItemBusiness { WorkItemId = Guid.NewGuid(), BusinessType = "stock" };
        // The WorkItemId values are fresh ids with no work item rows saved, and the filters below
        // still find rows by them.
        Add(file, otherFile, urgent, later, ann, ben, order, stock);

        var files = new EfCoreWorkItemFileRepository(Provider);
        Expect(await files.GetListAsync(workItemId: item), await files.GetCountAsync(fileToken: token), file);
        var labels = new EfCoreWorkItemLabelRepository(Provider);
        // filterText "urg" matches part of the label "urgent".
        Expect(await labels.GetListAsync(filterText: "urg"), await labels.GetCountAsync(workItemId: item), urgent);
        var participants = new EfCoreWorkItemParticipantRepository(Provider);
        Expect(await participants.GetListAsync(userId: Ann), await participants.GetCountAsync(workItemId: item), ann);
        var businesses = new EfCoreWorkItemBusinessRepository(Provider);
        // stock has no BusinessId set, so filtering on business leaves order only.
        Expect(await businesses.GetListAsync(businessId: business), await businesses.GetCountAsync(businessType: "ord"), order);
    }

    [Fact]
    public async Task Template_businesses_work_item_templates_and_uses_filter_on_their_fields()
    {
        Guid template = Guid.NewGuid();
        var order = new ScheduleBusinessTemp { ScheduleTempId = template, BusinessType = "order" };
        var stock = new ScheduleBusinessTemp { ScheduleTempId = Guid.NewGuid(), BusinessType = "stock" };
        var call = new WorkItemTemp { Name = "call", Description = "phone", ScheduleTempId = template, BusinessType = "order" };
        var visit = new WorkItemTemp { Name = "visit", Description = "drive", ScheduleTempId = Guid.NewGuid(), BusinessType = "stock" };
        var used = new ScheduleTempUse { ScheduleTempId = template, ScheduleId = Guid.NewGuid(), UserId = Ann };
        var usedByBen = new ScheduleTempUse { ScheduleTempId = Guid.NewGuid(), ScheduleId = Guid.NewGuid(), UserId = Ben };
        Add(order, stock, call, visit, used, usedByBen);

        var businesses = new EfCoreScheduleBusinessTempRepository(Provider);
        Expect(await businesses.GetListAsync(scheduleTempId: template), await businesses.GetCountAsync(businessType: "ord"), order);
        var workItems = new EfCoreWorkItemTempRepository(Provider);
        // "vis" matches part of visit's name, and the free-text "drive" reaches visit through its
        // description.
        Expect(await workItems.GetListAsync(name: "vis"), await workItems.GetCountAsync(filterText: "drive"), visit);
        var uses = new EfCoreScheduleTempUseRepository(Provider);
        // Ann's use and the template filter both pick used.
        Expect(await uses.GetListAsync(userId: Ann), await uses.GetCountAsync(scheduleTempId: template), used);
    }
}
