/*
 * Two SQLite-backed record types: one stores a test's full content as text under an ID, the other
 * a summary row with name, operator, execution time in ticks, model and serial number. Each write
 * method opens its own connection from DataBase.DBConnection, runs one parameterized Dapper
 * statement and returns the number of affected rows. Reads go through the DataBase.Table query
 * builders, copy results into new instances and turn any exception into null or 0. Inserts give
 * any record with a null or empty ID a new GUID string before writing.
 */
using Dapper;
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using System.Linq;

namespace IXVOTRA.DataCenter.Data.DB
{
    [DataTableInfo]
    public class DBPressureSwitchTestInfo
    {
        /// <summary>
        /// A GUID string from Guid.NewGuid().ToString() is 36 characters, which matches the
        /// declared length here.
        /// </summary>
        [DataColumnInfo("TEXT", 36, false, true)]
        public string ID { get; set; }
        [DataColumnInfo("TEXT", 0)]
        public string Content { get; set; }

        #region DB
        public int Insert()
        {
            return Insert(this);
        }
        public static int Insert(DBPressureSwitchTestInfo info)
        {
            // This writes to the caller's object, so after the insert the caller can read the
            // generated ID from it.
            if (string.IsNullOrEmpty(info.ID)) info.ID = Guid.NewGuid().ToString();
            int flag = 0;
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                flag = conn.Execute("insert into DBPressureSwitchTestInfo(ID, Content) values (@ID, @Content)", info);
            }
            return flag;
        }
        public static int Insert(List<DBPressureSwitchTestInfo> infos)
        {
            // IDs are filled in before the connection opens. Dapper runs the statement once for
            // each list element and returns the total rows affected, so an empty list gives 0.
            infos.ForEach(x =>
            {
                if (string.IsNullOrEmpty(x.ID)) x.ID = Guid.NewGuid().ToString();
            });
            int flag = 0;
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                flag = conn.Execute("insert into DBPressureSwitchTestInfo(ID, Content) values (@ID, @Content)", infos);
            }
            return flag;
        }

        public int Delete()
        {
            return Delete(ID);
        }
        public static int Delete(string id)
        {
            int flag = 0;
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // Returns 0 when nothing matches. A null id matches no row, because SQL equality
                // with NULL is never true.
                flag = conn.Execute("delete from DBPressureSwitchTestInfo where ID = @ID", new { ID = id });
            }
            return flag;
        }

        public static int DeleteAll()
        {
            int flag = 0;
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // Removes every row in the table and returns how many were removed.
                flag = conn.Execute("delete from DBPressureSwitchTestInfo");
            }
            return flag;
        }

        public static DBPressureSwitchTestInfo GetByID(string id)
        {
            try
            {
                // Any exception from the query builder also returns null, so a failed lookup
                // cannot be told apart from a missing row.
                var entity = DataBase.TablePressureSwitchTestInfo.Select().Where(x => x.ID == id).GetEntity();
                if (entity != null)
                {
                    return new DBPressureSwitchTestInfo
                    {
                        ID = entity.ID,
                        Content = entity.Content,
                    };
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            
        }
        #endregion
    }

    [DataTableInfo]
    public class DBPressureSwitchTestSimpleInfo
    {
        [DataColumnInfo("TEXT", 36, false, true)]
        public string ID { get; set; }
        [DataColumnInfo("TEXT", 32, false, false)]
        public string Name { get; set; }
        [DataColumnInfo("TEXT", 32)]
        public string Operator { get; set; }
        /// <summary>
        /// Get sorts on this value in descending order, so the latest executions come first.
        /// </summary>
        [DataColumnInfo("INTEGER", 8, false)]
        public long ExecuteDateTimeTicks { get; set; }
        [DataColumnInfo("TEXT", 32)]
        public string Model { get; set; }
        [DataColumnInfo("TEXT", 32)]
        public string SN { get; set; }

        #region DB
        public int Insert()
        {
            return Insert(this);
        }
        public static int Insert(DBPressureSwitchTestSimpleInfo info)
        {
            if (string.IsNullOrEmpty(info.ID)) info.ID = Guid.NewGuid().ToString();
            int flag = 0;
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                flag = conn.Execute("insert into DBPressureSwitchTestSimpleInfo(ID, Name, Operator, ExecuteDateTimeTicks, Model, SN) values (@ID, @Name, @Operator, @ExecuteDateTimeTicks, @Model, @SN)", info);
            }
            return flag;
        }
        public static int Insert(List<DBPressureSwitchTestSimpleInfo> infos)
        {
            infos.ForEach(x =>
            {
                if (string.IsNullOrEmpty(x.ID)) x.ID = Guid.NewGuid().ToString();
            });
            int flag = 0;
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                flag = conn.Execute("insert into DBPressureSwitchTestSimpleInfo(ID, Name, Operator, ExecuteDateTimeTicks, Model, SN) values (@ID, @Name, @Operator, @ExecuteDateTimeTicks, @Model, @SN)", infos);
            }
            return flag;
        }

        public int Delete()
        {
            return Delete(ID);
        }
        public static int Delete(string id)
        {
            // Goes through the expression overload, which builds the WHERE clause from x.ID == id.
            return Delete(x => x.ID == id);
        }
        public static int Delete(DBPressureSwitchTestSimpleInfo info)
        {
            return Delete(info.ID);
        }
        public static int Delete(System.Linq.Expressions.Expression<Func<DBPressureSwitchTestSimpleInfo, bool>> expression)
        {
            int flag = 0;
            // Only a binary comparison with a plain member access on the left is accepted. Any
            // other shape throws InvalidCastException here. The member name becomes the column
            // name in the SQL.
            System.Linq.Expressions.BinaryExpression be = (System.Linq.Expressions.BinaryExpression)expression.Body;
            System.Linq.Expressions.MemberExpression left = (System.Linq.Expressions.MemberExpression)be.Left;
            string sqlSy = be.NodeType.ToSqlSymbol();
            // If ToSqlSymbol gives no symbol for the operator, nothing is deleted and 0 is
            // returned.
            if (string.IsNullOrEmpty(sqlSy)) return flag;
            // Evaluating the right side resolves captured variables such as id to their current
            // values. That value is sent as the @Value parameter rather than placed into the SQL
            // text.
            object value = be.Right.Evaluate();
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                string sql = $"delete from DBPressureSwitchTestSimpleInfo where {left.Member.Name} {sqlSy} @Value";
                flag = conn.Execute(sql, new { Value = value });
            }
            return flag;
        }


        public int Update()
        {
            return Update(this);
        }
        public static int Update(DBPressureSwitchTestSimpleInfo info)
        {
            // This method does not call Open. Dapper opens a closed connection itself for the call
            // and closes it afterwards.
            using (SqliteConnection conn = DataBase.DBConnection.GetConnection())
            {
                return conn.Execute("update DBPressureSwitchTestSimpleInfo set Name = @Name, Operator = @Operator, ExecuteDateTimeTicks = @ExecuteDateTimeTicks, Model = @Model, SN = @SN where ID = @ID", info);
            }
        }
        /// <summary>
        /// The instance form throws away the affected-row count.
        /// </summary>
        public void UpdateOrInsert()
        {
            UpdateOrInsert(this);
        }
        /// <summary>
        /// An empty ID returns 0 without writing, unlike Insert, which would generate one. Update
        /// runs first, and only if it matched no row is the record inserted with its existing ID.
        /// The two steps use separate connections and are not atomic.
        /// </summary>
        public static int UpdateOrInsert(DBPressureSwitchTestSimpleInfo info)
        {
            if (string.IsNullOrEmpty(info.ID)) return 0;
            int flag = Update(info);
            if (flag == 0) return Insert(info);
            return flag;
        }

        public static int GetCount()
        {
            try
            {
                // Any failure is reported as 0, the same as an empty table.
                return (int)DataBase.TablePressureSwitchTestSimpleInfo.Count().GetEntity().Count;
            }
            catch
            {
                return 0;
            }
        }

        public static List<DBPressureSwitchTestSimpleInfo> Get(int pageIndexFromZero, int rowNumber)
        {
            try
            {
                List<DBPressureSwitchTestSimpleInfo> result = new List<DBPressureSwitchTestSimpleInfo>();
                // The zero-based page index and the row count go to Select, and the builder orders
                // by ExecuteDateTimeTicks from newest to oldest.
                var list = DataBase.TablePressureSwitchTestSimpleInfo.Select(pageIndexFromZero, rowNumber).OrderByDesc(x => x.ExecuteDateTimeTicks).GetList();
                if (list == null) return result;
                // The lambda always returns false, so Any visits every element and works as a loop
                // that copies each row into a new object.
                list.Any(x =>
                {
                    result.Add(new DBPressureSwitchTestSimpleInfo
                    {
                        ID = x.ID,
                        Name = x.Name,
                        Operator = x.Operator,
                        ExecuteDateTimeTicks = x.ExecuteDateTimeTicks,
                        Model = x.Model,
                        SN = x.SN,
                    });
                    return false;
                });
                return result;
            }
            catch
            {
                // On error this returns null, while a null list from the builder gives an empty
                // list, so callers need to handle both cases.
                return null;
            }
        }
        #endregion
    }
}
