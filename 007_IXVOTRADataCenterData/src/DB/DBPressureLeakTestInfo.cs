/*
 * Keeps pressure leak test records, an ID plus free-form text content, in a SQLite table named
 * after the class on the main database connection. Writes and deletes use Dapper statements, with
 * a GUID chosen as the ID when one is missing. GetByID reads through the shared DataTable query
 * object kept by DataBase and copies the result into a new instance.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IXVOTRA.DataCenter.Data.DB;
namespace IXVOTRA.DataCenter.Data.DB
{
    [DataTableInfo]
    public class DBPressureLeakTestInfo
    {
        /// <summary>
        /// Positional arguments mean size 36, not nullable and primary key, so the column is
        /// created as TEXT(36) PRIMARY KEY NOT NULL. Content below becomes plain TEXT.
        /// </summary>
        [DataColumnInfo(ColumnType.TypeText, 36, false,  true, false)]
        public string ID { get; set; }

        [DataColumnInfo(ColumnType.TypeText, 0, true, false, false)]
        public string Content { get; set; }

        public int Insert() { return Insert(this); }
        public static int Insert(DBPressureLeakTestInfo info)
        {
            if (string.IsNullOrEmpty(info.ID))
                info.ID = Guid.NewGuid().ToString();
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                res = cnn.Execute($"insert into {nameof(DBPressureLeakTestInfo)}(" +
                $"{nameof(DBPressureLeakTestInfo.ID)}, " +
                $"{nameof(DBPressureLeakTestInfo.Content)}" +
                $") values (" +
                $"@{nameof(DBPressureLeakTestInfo.ID)}, " +
                $"@{nameof(DBPressureLeakTestInfo.Content)}" +
                $")", info);
            }
            return res;
        }
        public static int Insert(List<DBPressureLeakTestInfo> infos)
        {
            infos.ForEach((x) =>
            {
                if (string.IsNullOrEmpty(x.ID))
                    x.ID = Guid.NewGuid().ToString();
            });
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                // Dapper executes the insert once per list element and returns the total rows
                // added.
                res = cnn.Execute($"insert into {nameof(DBPressureLeakTestInfo)}(" +
                $"{nameof(DBPressureLeakTestInfo.ID)}, " +
                $"{nameof(DBPressureLeakTestInfo.Content)}" +
                $") values (" +
                $"@{nameof(DBPressureLeakTestInfo.ID)}, " +
                $"@{nameof(DBPressureLeakTestInfo.Content)}" +
                $")", infos);
            }
            return res;
        }

        public int Delete() { return Delete(this.ID); }
        public static int Delete(string id)
        {
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                // The anonymous object supplies the @ID parameter, so a null or unknown id deletes
                // nothing and returns 0.
                res = cnn.Execute($"delete from {nameof(DBPressureLeakTestInfo)} where {nameof(DBPressureLeakTestInfo.ID)} = @{nameof(DBPressureLeakTestInfo.ID)}", new { ID = id });
            }
            return res;
        }
        public static int DeleteAll()
        {
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                // Removes every row and returns how many were removed.
                res = cnn.Execute($"delete from {nameof(DBPressureLeakTestInfo)}");
            }
            return res;
        }

        public static DBPressureLeakTestInfo GetByID(string id)
        {
            try
            {
                // The query yields a dynamic row or null, and its columns are copied into a fresh
                // typed object. Both a missing row and any exception during the query give null.
                var dbInfo = DataBase.TablePressureLeakTestInfo.Select().Where<DBPressureLeakTestInfo>(x => x.ID == id).GetEntity();
                if (dbInfo != null)
                {
                    return new DBPressureLeakTestInfo() { 
                        ID = dbInfo.ID, 
                        Content = dbInfo.Content, 
                    };
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

    }

}
