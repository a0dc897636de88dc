/*
 * Stores key/value settings as rows of the DBUserConfig table, with Value held as text. Each write
 * method opens its own connection from DataBase.DBConnection, runs Dapper on it and disposes it.
 * Reads go through DataBase.TableUserConfig's query builder. UpdateOrInsert first updates by key
 * and inserts only when no row changed. The _Json and _String helpers build on it and on GetByKey,
 * and they catch exceptions, returning false, null, default or an empty string instead.
 */
using Dapper;
using IXVOTRA.DataCenter.Data.DB;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IXVOTRA.DataCenter.Data.DB
{
    [DataTableInfo]
    public class DBUserConfig
    {

        /// <summary>
        /// 默认配置的实验编号
        /// </summary>
        public const string PRESSURE_SWITCH_RUN_INFO_LAST_KEY = "PressureSwitchRunInfoLast";

        /// <summary>
        /// 压力开关默认保存在数据库中的实验编号
        /// </summary>
        public const string PRESSURE_SWITCH_SAVE_INFO_LAST_KEY = "PressureSwitchSaveInfoLast";

        /// <summary>
        /// 压力开关自定义精度
        /// </summary>
        public const string PRESSURE_SWITCH_CUSTOM_ACCURACY_KEY = "PressureSwitchCustomAccuracy";

        /// <summary>
        /// 默认配置的压力泄漏实验编号
        /// </summary>
        public const string PRESSURE_LEAK_RUN_INFO_LAST_KEY = "PressureLeakRunInfoLast";

        /// <summary>
        /// 压力泄漏默认保存在数据库中的实验编号
        /// </summary>
        public const string PRESSURE_LEAK_SAVE_INFO_LAST_KEY = "PressureLeakSaveInfoLast";

        [DataColumnInfo("TEXT", 0, false, true, false)]
        public string Key { get; set; }

        [DataColumnInfo("TEXT", 0, true, false, false)]
        public string Value { get; set; }

        #region 增/删/改

        /// <summary>
        /// 插入数据（在数据库中插入或者创建一个新行）
        /// </summary>
        /// <returns></returns>
        public int Insert()
        {
            // The instance Insert, Delete, Update and UpdateOrInsert methods each pass this, or
            // its Key, to the matching static overload.
            return Insert(this);
        }

        /// <summary>
        /// 插入数据（在数据库中插入或者创建一个新行）
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static int Insert(DBUserConfig info)
        {
            int result = 0;
            using (var conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // Dapper binds @Key and @Value from the object's properties of the same names and
                // returns the number of rows inserted.
                result = conn.Execute("insert into DBUserConfig(Key, Value) values (@Key, @Value)", info);
            }

            return result;
        }

        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        public static int Insert(List<DBUserConfig> infos)
        {
            int result = 0;
            using (var conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // Given a list, Dapper runs the insert once per element and adds up the counts, so
                // three configs return 3 and an empty list returns 0.
                result = conn.Execute("insert into DBUserConfig(Key, Value) values (@Key, @Value)", infos);
            }

            return result;
        }

        /// <summary>
        /// 删除指定key的配置
        /// </summary>
        /// <returns></returns>
        public int Delete()
        {
            // Deletes every row whose Key equals this instance's Key.
            return Delete(this.Key);
        }

        public static int Delete(string key)
        {
            // Builds x.Key == key, which the expression overload turns into "Key = @Value".
            // Evaluate reads the captured key back out of the lambda's closure.
            return Delete(x => x.Key == key);
        }

        public static int Delete(DBUserConfig info)
        {
            return Delete(info.Key);
        }

        /// <summary>
        /// 按条件删除配置数据
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static int Delete(Expression<Func<DBUserConfig, bool>> expression)
        {
            int result = 0;
            // Only a single comparison with a member on the left is accepted. Any other shape
            // throws InvalidCastException on these casts.
            BinaryExpression be = (BinaryExpression)expression.Body;
            MemberExpression left = (MemberExpression)be.Left;
            var op = be.NodeType.ToSqlSymbol();
            // An operator outside the six comparisons that ToSqlSymbol maps leaves op empty, and
            // the method returns 0 without deleting anything.
            if (string.IsNullOrEmpty(op))
            {
                return result;
            }

            object obj = be.Right.Evaluate();
            using (var conn = DataBase.DBConnection.GetConnection())
            {
                conn.Open();
                // The column comes from the member name and the value is bound as @Value. For
                // example, x => x.Key != "a" produces "delete from DBUserConfig where Key <>
                // @Value".
                string sql = $"delete from DBUserConfig where {left.Member.Name} {op} @Value";
                result = conn.Execute(sql, new { Value = obj });
            }

            return result;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns></returns>
        public int Update()
        {
            return Update(this);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static int Update(DBUserConfig info)
        {
            // The connection is never opened here; Dapper opens a closed connection for the call
            // and closes it again. The result is the number of rows changed, which is 0 when no
            // row has this Key.
            using (var conn = DataBase.DBConnection.GetConnection())
            {
                return conn.Execute("update DBUserConfig set Value = @Value where Key = @Key", new { info.Value, info.Key });
            }
        }

        /// <summary>
        /// 更新或者插入
        /// </summary>
        /// <returns></returns>
        public void UpdateOrInsert()
        {
            UpdateOrInsert(this);
        }

        /// <summary>
        /// 更新或者插入。dataUser，先执行Update，如果返回值为0，则执行Insert
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static int UpdateOrInsert(DBUserConfig info)
        {
            int result = 0;
            // A null or empty Key skips the update, so result stays 0 and an insert is attempted.
            if (!string.IsNullOrEmpty(info.Key))
            {
                result = Update(info);
            }

            // Zero rows updated means the key is new. For example, the first save of a key updates
            // 0 rows and then inserts 1, while a later save updates 1 row and returns 1.
            if (result == 0)
            {
                return Insert(info);
            }
            else
            {
                return result;
            }
        }

        #endregion

        #region 查
        #region Value是string类型
        /// <summary>
        /// 根据key获取配置
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static DBUserConfig? GetByKey(string key)
        {
            try
            {
                // Builds "select * from DBUserConfig" with a Where on Key and reads a single
                // entity. Any exception in the query gives null, the same result as a missing key.
                var entity = DataBase.TableUserConfig.Select().Where(x => x.Key == key).GetEntity();
                if (entity != null)
                {
                    // Copies the two columns into a new DBUserConfig.
                    var data = new DBUserConfig();
                    data.Key = entity.Key;
                    data.Value = entity.Value;
                    return data;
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

        #region Value是省存储Json对象类型
        /// <summary>
        /// 根据key获取Json 配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T? GetByKey_Json<T>(string key)
        {
            try
            {
                var entity = GetByKey(key);
                if (entity != null)
                {
                    // A stored value that is not valid JSON for T throws. That exception is caught
                    // below, so the caller gets default(T), the same as for a missing key.
                    return JsonConvert.DeserializeObject<T>(entity.Value);
                }
            }
            catch
            {
            }

            return default;
        }

        /// <summary>
        /// 更新 或 插入Json配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool UpdateOrInsert_Json(string key, object value)
        {
            try
            {
                DBUserConfig dataUserConfig = new DBUserConfig();
                dataUserConfig.Key = key;
                // Value holds the JSON text of the object; a null object becomes the text null.
                dataUserConfig.Value = JsonConvert.SerializeObject(value);
                // Any exception from serialization or the database is turned into false.
                dataUserConfig.UpdateOrInsert();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Value是基础类型、string类型
        /// <summary>
        /// 根据key获取string配置
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetByKey_String(string key)
        {
            try
            {
                var entity = GetByKey(key);
                if (entity != null)
                {
                    return entity.Value;
                }
            }
            catch
            {
            }

            // Missing keys and failures both return an empty string, which cannot be told apart
            // from a stored empty value.
            return string.Empty;
        }

        /// <summary>
        /// 更新 或 插入string配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool UpdateOrInsert_String(string key, string value)
        {
            try
            {
                DBUserConfig dataUserConfig = new DBUserConfig();
                dataUserConfig.Key = key;
                dataUserConfig.Value = value;
                // Writes the string unchanged, updating the existing key or inserting a new row.
                dataUserConfig.UpdateOrInsert();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #endregion
    }
}
