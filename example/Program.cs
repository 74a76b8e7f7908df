// Does the caller's part: an ABP application would build the context and hand the repositories out through
// their interfaces. Any call that throws ends the program with a non-zero exit code.
using System;
using Jalrinix.AbpExtensions.Users;
using Jalrinix.Schedule.EntityFrameworkCore;
using Jalrinix.Schedule.ScheduleParticipants;
using Jalrinix.Schedule.SchedulePlannings;
using Jalrinix.Schedule.ScheduleRemindConfigs;
using Jalrinix.Schedule.Schedules;
using Jalrinix.Schedule.ScheduleTemps;
using Jalrinix.Schedule.WorkItems;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;

// The in-memory SQLite database exists only while this connection stays open, so the connection is
// opened here and handed to EF Core instead of letting the context open and close its own.
using var connection = new SqliteConnection("DataSource=:memory:");
connection.Open();
using var db = new ScheduleDbContext(new DbContextOptionsBuilder<ScheduleDbContext>().UseSqlite(connection).Options);
// EnsureCreated builds the tables from the context's model, since the in-memory database starts
// empty.
db.Database.EnsureCreated();

// Every seeded time is an offset from this one local reading, so the review is planned from this
// time tomorrow until two hours later.
var now = DateTime.Now;
var alice = new UserBase { Id = Guid.NewGuid(), UserName = "alice" };
var bob = new UserBase { Id = Guid.NewGuid(), UserName = "bob" };
var review = new ScheduleEntity
{
    Id = Guid.NewGuid(), Name = "Design review", UserId = alice.Id, CreateTime = now, Status = ScheduleStatus.进行中,
    SchedulePlanning = new SchedulePlanning { Id = Guid.NewGuid(), PlanStartTime = now.AddDays(1), PlanEndTime = now.AddDays(1).AddHours(2) },
    ScheduleParticipant = new ScheduleParticipant { Id = Guid.NewGuid(), UserId = bob.Id }
};
// This schedule carries an Imei and no UserId, unlike the review.
var backup = new ScheduleEntity { Id = Guid.NewGuid(), Name = "Nightly backup", Imei = "860000000000001", CreateTime = now, Status = ScheduleStatus.进行中 };
// AddRange on the context accepts entities of mixed types, so one call queues every seeded row.
db.AddRange(alice, bob, review, backup,
    new WorkItem { Id = Guid.NewGuid(), Name = "Prepare slides", ScheduleId = review.Id, UserId = alice.Id, CreateTime = now },
    new WorkItem { Id = Guid.NewGuid(), Name = "Book a room", ScheduleId = review.Id, UserId = bob.Id, CreateTime = now.AddMinutes(1) },
    new WorkItem { Id = Guid.NewGuid(), Name = "Check disk space", ScheduleId = backup.Id, Imei = "860000000000001", CreateTime = now },
    new ScheduleRemindConfig { Id = Guid.NewGuid(), ScheduleId = review.Id, UserId = bob.Id, RemindRule = "30 minutes before", CreateTime = now },
    new ScheduleTemp { Id = Guid.NewGuid(), Name = "Weekly review", Description = "Every Monday", UserId = alice.Id, CreateTime = now });
db.SaveChanges();
// Clearing the change tracker makes the repository queries below read rows back from the database
// instead of reusing the instances seeded above.
db.ChangeTracker.Clear();

var provider = new DbContextProvider<ScheduleDbContext>(db);
IScheduleRepository schedules = new EfCoreScheduleRepository(provider);
IWorkItemRepository workItems = new EfCoreWorkItemRepository(provider);
IScheduleRemindConfigRepository remindConfigs = new EfCoreScheduleRemindConfigRepository(provider);
IScheduleTempRepository templates = new EfCoreScheduleTempRepository(provider);
// The user repository gets its own provider, typed by the IScheduleDbContext interface and built
// over the same db instance.
IRepository<UserBase, Guid> users = new HdUserEfCoreRepository(new DbContextProvider<IScheduleDbContext>(db));

Console.WriteLine("Schedules bob takes part in:");
// Only userId is passed; status keeps its default of 进行中, which both seeded schedules carry.
foreach (var s in await schedules.GetListWithNavigationPropertiesAsync(userId: bob.Id))
{
    Console.WriteLine($"  {s.ScheduleEntity.Name}, planned {s.SchedulePlanning.PlanStartTime:yyyy-MM-dd HH:mm} to {s.SchedulePlanning.PlanEndTime:HH:mm}");
}

Console.WriteLine($"Work items of '{review.Name}':");
foreach (var w in await workItems.GetListWithNavigationPropertiesByScheduleIdAsync(review.Id))
{
    // The null-conditional keeps a work item without a loaded user from throwing here.
    Console.WriteLine($"  {w.WorkItem.Name} ({w.Schedule.Name}, {w.User?.UserName})");
}

var remind = await remindConfigs.FindAsync(review.Id, bob.Id);
Console.WriteLine($"Reminder for bob on '{review.Name}': {remind.RemindRule}");

Console.WriteLine("Schedule templates:");
foreach (var t in await templates.GetListWithNavigationPropertiesAsync())
{
    Console.WriteLine($"  {t.ScheduleTemp.Name} by {t.User.UserName}");
}

Console.WriteLine($"User found by id: {(await users.FindAsync(alice.Id)).UserName}");
