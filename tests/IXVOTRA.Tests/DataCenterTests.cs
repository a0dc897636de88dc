/*
 * Exercises the SQLite data layer for switch-test and leak-test records against files in a
 * temporary folder. The constructor points both database connections at that folder and
 * initializes the schema; Dispose releases pooled handles and deletes the folder. xUnit creates a
 * new instance for each test, so each test starts with empty databases.
 */
using System.IO;
using System.Linq;
using IXVOTRA.DataCenter.Data.DB;
using Microsoft.Data.Sqlite;

namespace IXVOTRA.Tests;

public class DataCenterTests : IDisposable
{
    /// <summary>
    /// The "N" format gives a hyphen-free GUID, so every test instance gets its own folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "dc-" + Guid.NewGuid().ToString("N"));

    public DataCenterTests()
    {
        // Both database files of the back end go to a temporary folder instead of ConfigDefine.DataPath_DB.
        var path = typeof(DBConnection).GetProperty(nameof(DBConnection.DataSourceFilePath))!;
        // The main and leak-point connections are redirected before DataBase.Initialize, so the
        // schema is created in the temporary files.
        path.SetValue(DataBase.DBConnection, Path.Combine(_dir, "Main.sqlite"));
        path.SetValue(DataBase.DBConnection_PressureLeakTestDatas, Path.Combine(_dir, "Points.sqlite"));
        DataBase.Initialize();
    }

    public void Dispose()
    {
        // Pooled connections keep the SQLite files open, and without clearing them the recursive
        // delete can fail on locked files.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dir, true);
    }

    [Fact]
    public void SwitchTestRecordIsWrittenReadAndDeleted()
    {
        var info = new DBPressureSwitchTestInfo { Content = "{\"a\":1}" };
        // Insert reports one affected row. The content record's ID is then reused as the key of
        // the first summary row.
        Assert.Equal(1, info.Insert());
        var simple = new DBPressureSwitchTestSimpleInfo { ID = info.ID, Name = "t1", Operator = "op", ExecuteDateTimeTicks = 100, Model = "M", SN = "S" };
        Assert.Equal(1, simple.Insert());
        // A second summary with a later tick value and no explicit ID gives the paging and count
        // checks two rows.
        Assert.Equal(1, new DBPressureSwitchTestSimpleInfo { Name = "t2", Operator = "op", ExecuteDateTimeTicks = 200, Model = "M", SN = "T" }.Insert());

        Assert.Equal("{\"a\":1}", DBPressureSwitchTestInfo.GetByID(info.ID).Content);
        Assert.Equal(2, DBPressureSwitchTestSimpleInfo.GetCount());
        var page = DBPressureSwitchTestSimpleInfo.Get(0, 10);
        // The expected order is by descending ticks: t2 (200) before t1 (100).
        Assert.Equal(new[] { "t2", "t1" }, page.Select(x => x.Name));
        Assert.Equal("S", page[1].SN);
        var having = DataBase.TablePressureSwitchTestSimpleInfo.Count().OrderByDesc(x => x.ExecuteDateTimeTicks);
        having.HasHaving = true; // the HAVING clause goes before the ORDER BY
        // With exactly two rows, count(*) = 2 holds, so the grouped query returns a single row
        // whose Count is 2.
        having.sqlBuilder.Having("count(*) = 2");
        Assert.Equal(2, (int)having.GetEntity().Count);

        // Deleting by the shared ID removes only t1, so one summary row (t2) remains afterwards.
        Assert.Equal(1, DBPressureSwitchTestSimpleInfo.Delete(info.ID));
        Assert.Equal(1, DBPressureSwitchTestInfo.Delete(info.ID));
        Assert.Null(DBPressureSwitchTestInfo.GetByID(info.ID));
        Assert.Equal(1, DBPressureSwitchTestSimpleInfo.GetCount());
    }

    [Fact]
    public void LeakTestRecordAndItsPointsAreWrittenReadAndDeleted()
    {
        // A running test writes its points, then the save keeps them under the record's ID.
        DBPressureLeakTestPointData.CreatOrClearTable();
        // Three point values go into the working table before any record exists.
        DBPressureLeakTestPointData.Insert(new[] { 1.5, 2.5, 3.5 }.Select(v => new DBPressureLeakTestPointData(v)).ToList());
        var info = new DBPressureLeakTestInfo { Content = "leak" };
        Assert.Equal(1, info.Insert());
        Assert.Equal(1, new DBPressureLeakTestSimpleInfo { ID = info.ID, Name = "L", Operator = "op", ExecuteDateTimeTicks = 5, Model = "M", SN = "S" }.Insert());
        string pointsId = info.ID.Replace("-", "");
        DBPressureLeakTestPointData.SaveAs(pointsId);
        // Clearing the working table after SaveAs shows that the saved points no longer depend on
        // it.
        DBPressureLeakTestPointData.CreatOrClearTable();

        Assert.Equal("leak", DBPressureLeakTestInfo.GetByID(info.ID).Content);
        Assert.Equal("L", DBPressureLeakTestSimpleInfo.Get(0, 10).Single().Name);
        Assert.Equal(1, DBPressureLeakTestSimpleInfo.GetCount());
        // Get takes a page index and a page size. Page 0 of size 2 yields 1.5 and 2.5, and page 1
        // yields the remaining 3.5.
        Assert.Equal(new[] { 1.5, 2.5 }, DBPressureLeakTestPointData.Get(pointsId, 0, 2).Select(x => x.Value));
        Assert.Equal(new[] { 3.5 }, DBPressureLeakTestPointData.Get(pointsId, 1, 2).Select(x => x.Value));
        // An unknown ID yields null rather than an empty list.
        Assert.Null(DBPressureLeakTestPointData.Get("no-such-id", 0, 2));

        Assert.Equal(1, DBPressureLeakTestSimpleInfo.Delete(info.ID));
        Assert.Equal(1, DBPressureLeakTestInfo.Delete(info.ID));
        DBPressureLeakTestPointData.Delete(pointsId);
        Assert.Null(DBPressureLeakTestInfo.GetByID(info.ID));
        Assert.Equal(0, DBPressureLeakTestSimpleInfo.GetCount());
        // After deletion, the saved points read the same as an unknown ID.
        Assert.Null(DBPressureLeakTestPointData.Get(pointsId, 0, 2));
    }
}
