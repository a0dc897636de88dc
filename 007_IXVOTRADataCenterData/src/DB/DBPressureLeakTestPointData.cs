using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace IXVOTRA.DataCenter.Data.DB
{
    /// <summary>
    /// One pressure value per second of a leak test. The running test writes to the table named
    /// after this class; saving renames it to the saved test's table (its ID without hyphens).
    /// </summary>
    [DataTableInfo(DataSource.PressureLeakTestDatas)]
    public class DBPressureLeakTestPointData
    {
        public DBPressureLeakTestPointData() { }

        public DBPressureLeakTestPointData(double value)
        {
            Value = value;
        }

        [DataColumnInfo(ColumnType.TypeReal)]
        public double Value { get; set; }

        private static string GetTableName(string id)
        {
            // Table names cannot be parameters: only letters and digits are let in.
            if (string.IsNullOrEmpty(id) || !id.All(char.IsLetterOrDigit))
                throw new ArgumentException("invalid test id", nameof(id));
            return nameof(DBPressureLeakTestPointData) + "_" + id;
        }

        private static int Execute(string sql, object param = null)
        {
            using (SqliteConnection conn = DataBase.DBConnection_PressureLeakTestDatas.GetConnection())
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    int flag = conn.Execute(sql, param, transaction);
                    transaction.Commit();
                    return flag;
                }
            }
        }

        /// <summary>
        /// Makes the running test's table exist and empty.
        /// </summary>
        public static void CreatOrClearTable()
        {
            DataBase.InitDataTable(DataBase.DBConnection_PressureLeakTestDatas, typeof(DBPressureLeakTestPointData));
            Execute("delete from DBPressureLeakTestPointData");
        }

        public static int Insert(List<DBPressureLeakTestPointData> datas)
        {
            return Execute("insert into DBPressureLeakTestPointData(Value) values (@Value)", datas);
        }

        /// <summary>
        /// Keeps the running test's points as those of the saved test id (hyphens removed).
        /// </summary>
        public static int SaveAs(string id)
        {
            return Execute($"alter table DBPressureLeakTestPointData rename to {GetTableName(id)}");
        }

        public static int Delete(string id)
        {
            return Execute($"drop table if exists {GetTableName(id)}");
        }

        /// <summary>
        /// One page of a saved test's points in the order written; null when there is none.
        /// </summary>
        public static List<DBPressureLeakTestPointData> Get(string id, int pageIndexFromZero, int rowNumber)
        {
            try
            {
                var list = DataBase.TablePressureLeakTestPointData.Select(GetTableName(id), pageIndexFromZero, rowNumber).GetList();
                return list.Select(x => new DBPressureLeakTestPointData((double)x.Value)).ToList();
            }
            catch
            {
                return null;
            }
        }
    }
}
