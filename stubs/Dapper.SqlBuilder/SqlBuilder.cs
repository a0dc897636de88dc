// Stand-in for the Dapper.SqlBuilder package (not served here): the members IXVOTRA.DataCenter.Data
// calls, with the package's placeholder rules (/**where**/, /**orderby**/; others are dropped).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dapper
{
    public class SqlBuilder
    {
        private static readonly Regex Placeholder = new Regex(@"\/\*\*.+?\*\*\/", RegexOptions.Compiled | RegexOptions.Multiline);

        private readonly List<(string Name, string Sql, object Parameters)> _clauses = new List<(string, string, object)>();

        public SqlBuilder Where(string sql, object parameters = null) => AddClause("where", sql, parameters);

        public SqlBuilder OrderBy(string sql, object parameters = null) => AddClause("orderby", sql, parameters);

        public Template AddTemplate(string sql, object parameters = null) => new Template(this, sql, parameters);

        private SqlBuilder AddClause(string name, string sql, object parameters)
        {
            _clauses.Add((name, sql, parameters));
            return this;
        }

        private string Resolve(string name, string prefix, string joiner)
        {
            var sqls = _clauses.Where(x => x.Name == name).Select(x => x.Sql).ToList();
            return sqls.Count == 0 ? string.Empty : prefix + string.Join(joiner, sqls) + "\n";
        }

        public class Template
        {
            /// <summary>
            /// Clauses are read once, here, so any added after AddTemplate are left out; Dapper
            /// reads them again when the builder has changed.
            /// </summary>
            public Template(SqlBuilder builder, string sql, object parameters)
            {
                string rawSql = sql
                    .Replace("/**where**/", builder.Resolve("where", "WHERE ", " AND "))
                    .Replace("/**orderby**/", builder.Resolve("orderby", "ORDER BY ", " , "));
                RawSql = Placeholder.Replace(rawSql, string.Empty);

                var all = new DynamicParameters(parameters);
                foreach (var clause in builder._clauses)
                {
                    if (clause.Parameters != null)
                        all.AddDynamicParams(clause.Parameters);
                }
                Parameters = all;
            }

            public string RawSql { get; }

            public object Parameters { get; }
        }
    }
}
