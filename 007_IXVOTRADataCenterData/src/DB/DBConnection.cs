/*
 * Maps each DataSource value to a SQLite file under ConfigDefine.DataPath_DB and hands out
 * connections to that file. The constructor works out the path once. GetConnection waits on a
 * per-instance Mutex before it creates a connection, and the connection's Disposed handler
 * releases that Mutex. A caller must therefore dispose each connection, for example with using,
 * before another thread can get one from the same DBConnection.
 */
using Microsoft.Data.Sqlite;
using IXVOTRA.Common;
using System.Threading;

namespace IXVOTRA.DataCenter.Data.DB
{
    public enum DataSource
    {
        /// <summary>
        /// Main
        /// </summary>
        Main,

        /// <summary>
        /// PressureLeakTestDatas
        /// </summary>
        PressureLeakTestDatas,
    }

    public class DBConnection
    {
        /// <summary>
        /// 数据库资源类型
        /// </summary>
        public DataSource DataSource { get; private set; }

        /// <summary>
        /// 数据库文件绝对路径
        /// </summary>
        public string DataSourceFilePath { get; private set; }

        /// <summary>
        /// Taken in GetConnection and released only when the connection it guarded is disposed.
        /// </summary>
        private Mutex _LockObj = new Mutex();

        public DBConnection(DataSource dataSource)
        {
            this.DataSource = dataSource;
            this.DataSourceFilePath = GetDataSourceFilePath();
        }

        /// <summary>
        /// 获取数据库连接字符
        /// </summary>
        /// <returns></returns>
        public string GetConnectionString()
        {
            return "Data Source=" + this.DataSourceFilePath;
        }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns></returns>
        public SqliteConnection GetConnection()
        {
            _LockObj.WaitOne();
            var connection = new SqliteConnection(GetConnectionString());
            // Disposing the connection releases the mutex taken above. Dispose it on the thread
            // that called GetConnection, because ReleaseMutex throws when called from any thread
            // that does not own the mutex.
            connection.Disposed += (sender, e) => _LockObj.ReleaseMutex();
            return connection;
        }

        /// <summary>
        /// 获取数据源 对应的文件绝对路径
        /// </summary>
        /// <returns></returns>
        private string GetDataSourceFilePath()
        {
            // Any value not listed, such as an out-of-range cast, falls back to the main file. For
            // example, PressureLeakTestDatas gives PressureLeakTestDatasDataBase.sqlite.
            string fileName = this.DataSource switch
            {
                DataSource.Main => "MainDataBase",
                DataSource.PressureLeakTestDatas => "PressureLeakTestDatasDataBase",
                _ => "MainDataBase",
            };
            return Path.Combine(ConfigDefine.DataPath_DB, fileName + ".sqlite");
        }
    }
}
