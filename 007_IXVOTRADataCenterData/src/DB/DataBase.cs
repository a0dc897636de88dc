/*
 * Owns the two SQLite connections and the DataTable query objects bound to them, and prepares the
 * databases on startup. Initialize creates any missing database files and sets up the SQLite
 * provider. It then scans the assembly for classes marked with DataTableInfoAttribute and issues
 * CREATE TABLE IF NOT EXISTS for each, built from the properties carrying DataColumnInfoAttribute.
 * The attribute's data source picks which connection a table is created on.
 */
using System;
using System.IO;
using Dapper;
using System.Reflection;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace IXVOTRA.DataCenter.Data.DB
{
    public class DataBase
	{
        public static DBConnection DBConnection = new DBConnection(DataSource.Main);
        public static DBConnection DBConnection_PressureLeakTestDatas = new DBConnection(DataSource.PressureLeakTestDatas);

        public static DataTable<DBUserConfig> TableUserConfig = new DataTable<DBUserConfig>(DBConnection);
        public static DataTable<DBPressureSwitchTestInfo> TablePressureSwitchTestInfo = new DataTable<DBPressureSwitchTestInfo>(DBConnection);
        public static DataTable<DBPressureSwitchTestSimpleInfo> TablePressureSwitchTestSimpleInfo = new DataTable<DBPressureSwitchTestSimpleInfo>(DBConnection);
        public static DataTable<DBPressureLeakTestInfo> TablePressureLeakTestInfo = new DataTable<DBPressureLeakTestInfo>(DBConnection);
        public static DataTable<DBPressureLeakTestSimpleInfo> TablePressureLeakTestSimpleInfo = new DataTable<DBPressureLeakTestSimpleInfo>(DBConnection);
        /// <summary>
        /// Point data tables are queried through the second connection, while every other table
        /// here uses the main one.
        /// </summary>
        public static DataTable<DBPressureLeakTestPointData> TablePressureLeakTestPointData = new DataTable<DBPressureLeakTestPointData>(DBConnection_PressureLeakTestDatas);



        public static void Initialize()
		{
            // Files are created before the provider setup and table creation, so each database
            // file and its folder exist when tables are made.
            InitializeDataSourceFile(DBConnection);
            InitializeDataSourceFile(DBConnection_PressureLeakTestDatas);
            SQLitePCL.Batteries.Init();
            InitializeDataTables();
        }
        public static void InitializeDataSourceFile(DBConnection dBConnection)
        {
            if (!Directory.Exists(Path.GetDirectoryName(dBConnection.DataSourceFilePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(dBConnection.DataSourceFilePath));
            // Close releases the handle from File.Create so the empty file is not held open when
            // SQLite later opens it.
            if (!File.Exists(dBConnection.DataSourceFilePath))
                File.Create(dBConnection.DataSourceFilePath).Close();
        }
		public static void InitializeDataTables()
		{
            // init data base
            // get all type which define DataTableInfoAttribute
            var assembly = Assembly.GetAssembly(typeof(DataTableInfoAttribute));
            if (assembly == null)
            {

            }
            else
                assembly.GetExportedTypes().Any((x) =>
                {
                    // The surrounding Any callback always returns false, so every exported type is
                    // visited instead of stopping early. Types without the attribute are skipped.
                    var dataTableInfoAttributes = x.GetCustomAttributes(typeof(DataTableInfoAttribute), false);
                    if (dataTableInfoAttributes.Length > 0)
                    {
                        var type = (DataTableInfoAttribute)dataTableInfoAttributes[0];
                        var dBConnection = GetDBConnection(type.DataSource);
                        InitDataTable(dBConnection, x);
                    }
                    return false;
                });
		}

        public static DBConnection GetDBConnection(DataSource dataSource)
        {
            switch (dataSource)
            {
                case DataSource.Main: return DBConnection;
                case DataSource.PressureLeakTestDatas: return DBConnection_PressureLeakTestDatas;
                default: break;
            }
            // An unrecognized data source falls back to the main connection.
            return DBConnection;
        }

        public static void InitDataTable(DBConnection dBConnection, Type type)
		{
            // Any failure while building or running the statement is swallowed, so a table that
            // cannot be created is left out without an error reaching Initialize.
            try
            {
                var tableName = type.Name;

                List<(string, string)> columnsInfo = new List<(string, string)>();
                // Same Any pattern: every public property is examined, and only those carrying the
                // column attribute become columns, in the order GetProperties returns them.
                type.GetProperties().Any((x) =>
                {
                    var columnObj = x.GetCustomAttributes(typeof(DataColumnInfoAttribute), false).FirstOrDefault();
                    if (columnObj != null)
                        columnsInfo.Add((x.Name, ((DataColumnInfoAttribute)columnObj).GetColumnInfo()));
                    return false;
                });

                // A marked class without any column attributes gets no table.
                if (columnsInfo.Count == 0)
                {
                    return;
                }

                using (SqliteConnection cnn = dBConnection.GetConnection())
                {
                    cnn.Open();
                    string cmdStr = "CREATE TABLE IF NOT EXISTS " + tableName + " (";
                    columnsInfo.ForEach(x =>
                    {
                        cmdStr += x.Item1 + " " + x.Item2 + " ,";
                    });
                    // Each column is followed by " ,", so trimming the last comma closes the list.
                    // For DBPressureLeakTestInfo the statement becomes CREATE TABLE IF NOT EXISTS
                    // DBPressureLeakTestInfo (ID TEXT(36) PRIMARY KEY NOT NULL ,Content TEXT ).
                    cmdStr = cmdStr.TrimEnd(',');
                    cmdStr += ")";
                    SqliteCommand cmd = new SqliteCommand(cmdStr, cnn);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                // ignore
            }
		}

        static void Main(params string[] args)
        {
            Console.WriteLine("Hello, World!");
            // initialization
            // Always need to be done, before use database
            DataBase.Initialize();

            var res = TablePressureSwitchTestSimpleInfo.Select().Where<DBPressureSwitchTestSimpleInfo>(x => x.ID == "eae7b819-f763-44e0-89b0-ef341a3ab08c").GetEntity();


            Console.ReadLine();
        }
    }
}
