/*
 * Exercises DatabaseService's local-wallpaper and logic-setting tables with no host. Each test
 * makes its own service, and every row's id or group carries a fresh GUID, so the assertions only
 * see that test's rows. The wallpaper test checks that a second insert with the same id updates
 * the row, that a query returns the given owner's rows plus ownerless ones newest first, and that
 * delete works by id. The settings test checks group filtering, update and delete.
 */
using PrideNo.Models;
using PrideNo.Services;
using Xunit;

namespace Client.Tests.PrideNo;

public class DatabaseServiceTests
{
    [Fact]
    public async Task LocalWallpapers_AreReadForTheirOwnerAndOwnerless_NewestFirst()
    {
        var db = new DatabaseService();
        var tag = Guid.NewGuid().ToString("N");
        // older belongs to the queried user, newer has an empty owner and counts as ownerless, and
        // other belongs to someone else, so it must not come back.
        var older = new LocalWallpaperInfo { Id = tag + "-a", UserId = "u-" + tag, Name = "a", CreateTime = DateTime.Now.AddMinutes(-5) };
        var newer = new LocalWallpaperInfo { Id = tag + "-b", UserId = "", Name = "b", CreateTime = DateTime.Now };
        var other = new LocalWallpaperInfo { Id = tag + "-c", UserId = "someone-else-" + tag, Name = "c", CreateTime = DateTime.Now };
        await db.InsertOrUpdateLocalWallpaper(older);
        await db.InsertOrUpdateLocalWallpaper(newer);
        await db.InsertOrUpdateLocalWallpaper(other);
        older.Name = "a2";
        // Inserting the same Id again must update the row, not add a second one: the query below
        // expects exactly two rows, with a2 as the name.
        await db.InsertOrUpdateLocalWallpaper(older);

        var mine = (await db.QueryAllLocalWallpapers("u-" + tag)).Where(w => w.Id.StartsWith(tag)).ToList();

        // b was created five minutes after a, so newest-first puts b before a; c is missing
        // because its owner differs.
        Assert.Equal(new[] { tag + "-b", tag + "-a" }, mine.Select(w => w.Id));
        Assert.Equal("a2", mine[1].Name);

        await db.DeleteLocalWallpaper(older.Id);
        Assert.DoesNotContain(await db.QueryAllLocalWallpapers("u-" + tag), w => w.Id == older.Id);
    }

    [Fact]
    public async Task LogicSettings_AreQueriedByGroup_UpdatedAndDeleted()
    {
        var db = new DatabaseService();
        var group = "g-" + Guid.NewGuid().ToString("N");
        // The third row reuses key k1 in another group, so it would show up as a third row if the
        // group filter were ignored.
        await db.InsertLogicSettings(new List<LogicSettingInfo>
        {
            new() { Group = group, Key = "k1", Value = "1", UpdateTime = DateTime.Now },
            new() { Group = group, Key = "k2", Value = "2", UpdateTime = DateTime.Now },
            new() { Group = group + "-other", Key = "k1", Value = "x", UpdateTime = DateTime.Now },
        });

        var rows = await db.QueryLogicSettings(new[] { group });
        // Sorted before comparing, because the query's row order is not part of what is checked.
        Assert.Equal(new[] { "k1", "k2" }, rows.Select(r => r.Key).OrderBy(k => k));

        var k1 = rows.Single(r => r.Key == "k1");
        k1.Value = "changed";
        await db.UpdateLogicSettings(new List<LogicSettingInfo> { k1 });
        await db.DeleteLogicSettings(rows.Where(r => r.Key == "k2").ToList());

        var after = await db.QueryLogicSettings(new[] { group });
        // After k1 is updated and k2 is deleted, the group holds one row with the new value.
        Assert.Equal("changed", Assert.Single(after).Value);
    }
}
