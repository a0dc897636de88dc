/*
 * Supplies SQLite column type names and a property attribute whose settings are turned into a
 * column definition string, which table creation joins with the property name to build CREATE
 * TABLE statements.
 */
using System;
namespace IXVOTRA.DataCenter.Data.DB
{
	public class ColumnType
	{
		public const string TypeText = "TEXT";
		public const string TypeReal = "REAL";
		public const string TypeInteger = "INTEGER";
        public const string TypeBlob = "BLOB";
	}

    /// <summary>
    /// 数据库表属性信息
    /// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DataColumnInfoAttribute : Attribute
	{
        private string columnType;
        private int columnSize;
        private bool isPrimaryKey;
        private bool isNullable;
        private bool isAutoIncrement;

        public DataColumnInfoAttribute(string columnType, int columnSize = 0, bool isNullable = false, bool isPrimaryKey = false, bool isAutoIncrement = false)
        {
            this.columnType = columnType;
            this.columnSize = columnSize;
            this.isPrimaryKey = isPrimaryKey;
            this.isNullable = isNullable;
            this.isAutoIncrement = isAutoIncrement;
        }
        /// <summary>
        /// Builds the definition in a fixed order: type, size, key, autoincrement, nullability. For
        /// TEXT, size 36, primary key and not nullable it returns TEXT(36) PRIMARY KEY NOT NULL.
        /// </summary>
        public string GetColumnInfo()
		{
			string info = columnType;
			
			if (columnSize > 0)
				info += $"({columnSize})";

            if (isPrimaryKey)
                info += " PRIMARY KEY";

			if (isAutoIncrement)
				info += " AUTOINCREMENT";

			if (!isNullable)
				info += " NOT NULL";

			return info;
		}
	}
}
