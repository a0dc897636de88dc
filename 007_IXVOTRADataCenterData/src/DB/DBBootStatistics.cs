/*
 * Stores boot records in a SQLite table named after the class, using Dapper over the main database
 * connection. Each record is an ID, a tick count and a running time in seconds. Instance methods
 * forward to static ones, and inserts fill in a missing ID with a new GUID. Updates and deletes
 * match by ID, and UpdateOrInsert chains an update with an insert when no row changed.
 * GetSystemRunningTime adds up the seconds of all rows.
 */
using Dapper;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.Data.Sqlite;
using IXVOTRA.DataCenter.Data.DB;

namespace IXVOTRA.DataCenter.Data.DB
{
    // boot infomation
    [DataTableInfo]
    public class DBBootStatistics
	{
        /// <summary>
        /// Declared nullable and not a key, so this column becomes TEXT(36) with no constraint when
        /// the table is created.
        /// </summary>
        [DataColumnInfo(ColumnType.TypeText, 36, isNullable: true, isPrimaryKey: false, isAutoIncrement: false)]
        public string ID { get; set; }

        [DataColumnInfo(ColumnType.TypeInteger, 8, isNullable: false, isPrimaryKey: false, isAutoIncrement: false)]
        public long BootTimeTicks { get; set; }

        [DataColumnInfo(ColumnType.TypeInteger, 8, isNullable: false, isPrimaryKey: false, isAutoIncrement: false)]
        public long SystemRunningTimeSeconds { get; set; }

        // obj
        public int Insert() { return Insert(this); }

        // static
        public static int Insert(DBBootStatistics info)
        {
            // The ID is written back into the passed object, so the caller sees the generated
            // value after the insert.
            if (string.IsNullOrEmpty(info.ID))
                info.ID = Guid.NewGuid().ToString();
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                res = cnn.Execute($"insert into {nameof(DBBootStatistics)} (" +
                $"{nameof(DBBootStatistics.ID)}, " +
                $"{nameof(DBBootStatistics.BootTimeTicks)}, " +
                $"{nameof(DBBootStatistics.SystemRunningTimeSeconds)}" +
                $") values (" +
                $"@{nameof(DBBootStatistics.ID)}, " +
                $"@{nameof(DBBootStatistics.BootTimeTicks)}, " +
                $"@{nameof(DBBootStatistics.SystemRunningTimeSeconds)}" +
                $")", info);
            }
            return res;
        }
        public static int Insert(List<DBBootStatistics> infos)
        {
            infos.ForEach((x) =>
            { if (string.IsNullOrEmpty(x.ID))
                    x.ID = Guid.NewGuid().ToString(); 
            });
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                // Given a list, Dapper runs the statement once per element and returns the summed
                // row count. Every element lacking an ID gets one beforehand.
                res = cnn.Execute($"insert into {nameof(DBBootStatistics)}(" +
                $"{nameof(DBBootStatistics.ID)}, " +
                $"{nameof(DBBootStatistics.BootTimeTicks)}, " +
                $"{nameof(DBBootStatistics.SystemRunningTimeSeconds)}" +
                $") values (" +
                $"@{nameof(DBBootStatistics.ID)}, " +
                $"@{nameof(DBBootStatistics.BootTimeTicks)}, " +
                $"@{nameof(DBBootStatistics.SystemRunningTimeSeconds)}" +
                $")", infos);
            }
            return res;
        }

        // obj
        public int Delete() { return Delete(this.ID); }

        // static
        public static int Delete(string id) { return Delete(x => x.ID == id); }
        public static int Delete(DBBootStatistics info) { return Delete(info.ID); }
        public static int Delete(Expression<Func<DBBootStatistics, bool>> expression)
        {
            int res = 0;
            BinaryExpression body = (BinaryExpression)expression.Body;
            MemberExpression left = (MemberExpression)body.Left;
            string symbol = body.NodeType.ToSqlSymbol();
            var right = body.Right.Evaluate();
            if (string.IsNullOrEmpty(symbol))
            {
                return res;
            }
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                cnn.Open();
                var sql = $"delete from {nameof(DBBootStatistics)} where {left.Member.Name} {symbol} @value";
                res = cnn.Execute(sql, new { value = right });
            }
            return res;
        }

        public int Update() { return DBBootStatistics.Update(this); }
        public static int Update(DBBootStatistics info)
        {
            int res = 0;
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                res = cnn.Execute($"update DBBootStatistics set " +
                    $"{nameof(DBBootStatistics.BootTimeTicks)}=@{nameof(DBBootStatistics.BootTimeTicks)}, " +
                    $"{nameof(DBBootStatistics.SystemRunningTimeSeconds)} = @{nameof(DBBootStatistics.SystemRunningTimeSeconds)} " +
                    $"where {nameof(DBBootStatistics.ID)}=@{nameof(DBBootStatistics.ID)}", info);
            }
            return res;
        }
        // obj
        public void UpdateOrInsert() { UpdateOrInsert(this); }

        // static
        public static int UpdateOrInsert(DBBootStatistics info)
        {
            // Update matches rows by ID, so a record whose ID is null or absent from the table
            // updates 0 rows. It then falls through to Insert, which gives a null ID a new GUID.
            int res =  Update(info);
            if (res == 0)
                return Insert(info);
            else
                return res;
        }

        public static long GetSystemRunningTime()
        {
            using (var cnn = DataBase.DBConnection.GetConnection())
            {
                var sql = $"select sum({nameof(DBBootStatistics.SystemRunningTimeSeconds)}) from {nameof(DBBootStatistics)}";
                // SUM over an empty table yields NULL, read here as a null long? and turned into
                // 0; rows holding 60 and 120 give 180.
                return cnn.Query<long?>(sql).First() ?? 0;
            }
        }
    }
}
