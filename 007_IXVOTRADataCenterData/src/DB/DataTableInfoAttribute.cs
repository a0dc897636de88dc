/*
 * Marks a class as a database table; the parameterless form targets the main data source, and
 * Initialize uses the value to choose the connection.
 */
using Dapper;
using System;
using Microsoft.Data.Sqlite;
namespace IXVOTRA.DataCenter.Data.DB
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DataTableInfoAttribute : Attribute
	{
        public DataSource DataSource { get; set; }
        public DataTableInfoAttribute() : this(DataSource.Main) { }

        public DataTableInfoAttribute(DataSource dataSource)
        {
            this.DataSource = dataSource;
        }
    }
}
