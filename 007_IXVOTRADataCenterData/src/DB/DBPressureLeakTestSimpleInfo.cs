/*
 * Stores one summary row per saved leak test in the main database. Insert writes this row and
 * Delete removes a row by ID, both through Dapper. GetCount and Get read the row count and one
 * page through the DataBase table helper. The read methods swallow any exception and return 0 or
 * null, while errors in Insert and Delete reach the caller.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace IXVOTRA.DataCenter.Data.DB
{
    /// <summary>
    /// Summary row of one saved leak test, keyed by the ID of its DBPressureLeakTestInfo.
    /// </summary>
    [DataTableInfo]
    public class DBPressureLeakTestSimpleInfo
    {
        [DataColumnInfo("TEXT", 36, false, true)]
        public string ID { get; set; }
        [DataColumnInfo("TEXT", 32, false, false)]
        public string Name { get; set; }
        [DataColumnInfo("TEXT", 32)]
        public string Operator { get; set; }
        [DataColumnInfo("INTEGER", 8, false)]
        public long ExecuteDateTimeTicks { get; set; }
        [DataColumnInfo("TEXT", 32)]
        public string Model { get; set; }
        [DataColumnInfo("TEXT", 32)]
        public string SN { get; set; }

        #region DB
        public int Insert()
        {
            // A null or empty ID gets a new GUID string of 36 characters before the row is
            // written, so the caller can read the ID back from this object afterwards.
            if (string.IsNullOrEmpty(ID)) ID = Guid.NewGuid().ToString();
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // Dapper binds each @ name to this object's property of the same name. The result
                // is the number of rows inserted.
                return conn.Execute("insert into DBPressureLeakTestSimpleInfo(ID, Name, Operator, ExecuteDateTimeTicks, Model, SN) values (@ID, @Name, @Operator, @ExecuteDateTimeTicks, @Model, @SN)", this);
            }
        }

        public static int Delete(string id)
        {
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // Returns 0 when no row has the given ID.
                return conn.Execute("delete from DBPressureLeakTestSimpleInfo where ID = @ID", new { ID = id });
            }
        }

        public static int GetCount()
        {
            try
            {
                return (int)DataBase.TablePressureLeakTestSimpleInfo.Count().GetEntity().Count;
            }
            catch
            {
                // A failed count returns 0, the same value as an empty table.
                return 0;
            }
        }

        /// <summary>
        /// One page, newest first; null when the query fails.
        /// </summary>
        public static List<DBPressureLeakTestSimpleInfo> Get(int pageIndexFromZero, int rowNumber)
        {
            try
            {
                var list = DataBase.TablePressureLeakTestSimpleInfo.Select(pageIndexFromZero, rowNumber).OrderByDesc(x => x.ExecuteDateTimeTicks).GetList();
                // Each row is copied into a new instance with the same six fields.
                return list.Select(x => new DBPressureLeakTestSimpleInfo
                {
                    ID = x.ID,
                    Name = x.Name,
                    Operator = x.Operator,
                    ExecuteDateTimeTicks = x.ExecuteDateTimeTicks,
                    Model = x.Model,
                    SN = x.SN,
                }).ToList();
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
