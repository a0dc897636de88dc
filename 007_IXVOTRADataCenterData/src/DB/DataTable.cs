/*
 * Wraps one connection with a Dapper SqlBuilder and a text template, turning them into a query
 * that returns dynamic rows. Clauses are added to sqlBuilder, and the Has flags and Template are
 * set, before GetList or GetEntity is called. Those call GetSql to place the where, order by and
 * having markers and run the query. They then replace sqlBuilder so the next query starts with no
 * clauses.
 */
using System;
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace IXVOTRA.DataCenter.Data.DB
{
	public class DataTable<T> 
	{
		public SqlBuilder sqlBuilder { get; private set; } = new SqlBuilder();

        public bool HasWhere { get; set; } = false;
        public bool HasOrderBy { get; set; } = false;
        public bool HasHaving { get; set; } = false;
        public bool IsAsc { get; set; } = true;
        /// <summary>
        /// Query text that GetSql mutates in place by inserting markers.
        /// </summary>
        public string Template { get; set; } = string.Empty;
        private static readonly string LimitStr = " Limit ";
        private static readonly string DescStr = " desc ";
        private static readonly string WhereFormat = " /**where**/";
        private static readonly string OrderByFormat = " /**orderby**/";
        private static readonly string HavingFormat = " /**having**/";



        readonly DBConnection DBConnection;
		public DataTable(DBConnection dBConnection)
		{
			this.DBConnection = dBConnection;
		}

        private string GetSql()
        {
            if (HasWhere)
            {
                if (Template.Contains(LimitStr))
                {
                    Template = Template.Insert(Template.IndexOf(LimitStr), WhereFormat);
                }
                else
                {
                    Template += WhereFormat;
                }
                
            }

            if (HasOrderBy)
            {
                if (Template.Contains(LimitStr))
                {
                    Template = Template.Insert(Template.IndexOf(LimitStr), OrderByFormat);
                    if (!IsAsc)
                    {
                        Template = Template.Insert(Template.IndexOf(LimitStr), DescStr);
                    }
                }
                else
                {
                    Template += OrderByFormat;
                    if (!IsAsc)
                    {
                        Template += DescStr;
                    }
                }
            }

            if (HasHaving)
            {
                // HAVING goes before ORDER BY, which goes before LIMIT.
                if (Template.Contains(OrderByFormat))
                {
                    Template = Template.Insert(Template.IndexOf(OrderByFormat), HavingFormat);
                }
                else if (Template.Contains(LimitStr))
                {
                    Template = Template.Insert(Template.IndexOf(LimitStr), HavingFormat);
                }
                else
                {
                    Template += HavingFormat;
                }
            }

            this.HasWhere = false;
            this.HasOrderBy = false;
            this.HasHaving = false;
            this.IsAsc = true;

            return sqlBuilder.AddTemplate(this.Template).RawSql;
        }

        public IEnumerable<dynamic> GetList()
        {
            using (SqliteConnection cnn = this.DBConnection.GetConnection())
            {
                cnn.Open();

                var sql = GetSql();
                Console.WriteLine(sql);
                // The second AddTemplate is used only for the parameter values bound by the
                // clauses. Buffered reading loads every row before the connection is disposed on
                // return.
                var res = cnn.Query(sql, sqlBuilder.AddTemplate(sql).Parameters, buffered: true);

                sqlBuilder = new SqlBuilder();
                return res;
            }
        }

        public dynamic GetEntity()
        {
            using (SqliteConnection cnn = this.DBConnection.GetConnection())
            {
                cnn.Open();

                var sql = GetSql();
                Console.WriteLine(sql);
                // Returns the first row, or null when none match.
                var res = cnn.Query(sql, sqlBuilder.AddTemplate(sql).Parameters, buffered: true).FirstOrDefault();

                sqlBuilder = new SqlBuilder();
                return res;
            }
        }
    }
}
