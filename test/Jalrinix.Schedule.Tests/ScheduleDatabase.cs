using System;
using Jalrinix.Schedule.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Schedule.Tests;

/// <summary>A ScheduleDbContext on a fresh SQLite database in memory, handed to the repositories as a caller would.</summary>
public abstract class ScheduleDatabase : IDisposable
{
    /// <summary>
    /// An in-memory SQLite database is lost when its last connection closes, so this one stays open
    /// for the whole test.
    /// </summary>
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    protected ScheduleDbContext Db { get; }

    protected DbContextProvider<ScheduleDbContext> Provider { get; }

    protected ScheduleDatabase()
    {
        _connection.Open();
        Db = new ScheduleDbContext(new DbContextOptionsBuilder<ScheduleDbContext>().UseSqlite(_connection).Options);
        // Builds the tables straight from the model, without migrations.
        Db.Database.EnsureCreated();
        Provider = new DbContextProvider<ScheduleDbContext>(Db);
    }

    /// <summary>Saves the rows and forgets them, so that what the repositories return comes from the database.</summary>
    protected void Add(params object[] rows)
    {
        Db.AddRange(rows);
        Db.SaveChanges();
        // Without this, a query would hand back the same instances that were added, with
        // navigations set by hand, and a missing join would go unnoticed.
        Db.ChangeTracker.Clear();
    }

    public void Dispose()
    {
        // The context goes first, then the connection that holds the database.
        Db.Dispose();
        _connection.Dispose();
    }
}
