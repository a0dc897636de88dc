/*
 * Turns simple C# expressions into SQLite text for the DataTable<T> query builder and for the
 * Delete helpers. Select, Count and their paging overloads overwrite dataTable.Template with a
 * statement named after typeof(T).Name or a given table. Where and OrderBy add clauses to
 * dataTable.sqlBuilder and set its flags. Every builder returns the same DataTable, so calls
 * chain, as in Select().Where(...).OrderBy(...). ToSqlSymbol supplies the operators, and Evaluate
 * supplies right-hand values by walking constants and captured fields or properties.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace IXVOTRA.DataCenter.Data.DB
{
    public static class DataBaseExtensions
    {
        /// <summary>
        /// 把操作符转换为sql符号
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ToSqlSymbol(this ExpressionType type)
        {
            // Only the six comparison operators are mapped. Any other node type, such as Add,
            // returns an empty string, which Delete treats as "delete nothing".
            string result = string.Empty;
            switch (type)
            {
                case ExpressionType.Equal:
                    result = "=";
                    break;
                case ExpressionType.NotEqual:
                    result = "<>";
                    break;
                case ExpressionType.LessThan:
                    result = "<";
                    break;
                case ExpressionType.LessThanOrEqual:
                    result = "<=";
                    break;
                case ExpressionType.GreaterThan:
                    result = ">";
                    break;
                case ExpressionType.GreaterThanOrEqual:
                    result = ">=";
                    break;
            }

            return result;
        }

        /// <summary>
        /// 获取表达式的值
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static object Evaluate(this Expression expression)
        {
            // A null expression is the missing instance of a static member, so the target passed
            // to GetValue below is null.
            if (expression == null)
            {
                return null;
            }

            switch (expression.NodeType)
            {
                // A literal, such as "a" in x => x.Key == "a", is returned directly.
                case ExpressionType.Constant:
                    return ((ConstantExpression)expression).Value;
                case ExpressionType.MemberAccess:
                    MemberExpression me = (MemberExpression)expression;
                    // For a captured local, such as key in x.Key == key, the lambda holds key as a
                    // field of a closure object stored in a constant. This recursion evaluates
                    // that constant first and then reads the field from it.
                    object target = Evaluate(me.Expression);
                    switch (me.Member.MemberType)
                    {
                        case MemberTypes.Field:
                            return ((FieldInfo)me.Member).GetValue(target);
                        case MemberTypes.Property:
                            return ((PropertyInfo)me.Member).GetValue(target, null);
                        default:
                            throw new NotSupportedException(me.Member.MemberType.ToString());
                    }
                default:
                    // Anything else on the right side, such as a method call or arithmetic, throws
                    // NotSupportedException naming the node type.
                    throw new NotSupportedException(expression.NodeType.ToString());
            }
        }

        #region DataUser类型 和 List<DataUser>类型的扩展方法

        /// <summary>
        /// 插入数据集合中的元素
        /// </summary>
        /// <param name="userConfigs"></param>
        /// <returns></returns>
        public static int Insert(this ICollection<DBUserConfig> userConfigs)
        {
            // ToList copies the collection into the List that the static batch insert takes; the
            // other Insert extensions below do the same for their own types.
            return DBUserConfig.Insert(userConfigs.ToList());
        }

        #endregion

        #region DataStatistics类型 和 List<DataStatistics>类型的扩展方法

        /// <summary>
        /// 插入数据集合中的元素
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        public static int Insert(this ICollection<DBPressureSwitchTestInfo> infos)
        {
            return DBPressureSwitchTestInfo.Insert(infos.ToList());
        }

        public static int Insert(this ICollection<DBPressureSwitchTestSimpleInfo> infos)
        {
            return DBPressureSwitchTestSimpleInfo.Insert(infos.ToList());
        }

        public static int Insert(this ICollection<DBBootStatistics> infos)
        {
            return DBBootStatistics.Insert(infos.ToList());
        }
        #endregion

        #region 查询
        /// <summary>
        /// 查询该表的所有数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static DataTable<T> Select<T>(this DataTable<T> dataTable)
        {
            // The table name is the class name, so T must be named exactly like its table, for
            // example DBUserConfig.
            string tableName = typeof(T).Name;
            dataTable.Template = $"select * from {tableName}";
            return dataTable;
        }

        /// <summary>
        /// 分页查询（所有）
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="pageIndexFromZero">分页模块码</param>
        /// <param name="rowNumber">每页显示行数</param>
        /// <returns></returns>
        public static DataTable<T> Select<T>(this DataTable<T> dataTable, int pageIndexFromZero, int rowNumber)
        {
            // Paging works by rows: with pageIndexFromZero 2 and rowNumber 20 the query gets
            // "Limit 20 Offset 40", which returns rows 41 to 60.
            string tableName = typeof(T).Name;
            // Limit：查询返回的行数; offset：指定SELECT语句开始查询的数据偏移量。默认情况下偏移量为0。
            dataTable.Template = $"select * from {tableName} Limit {rowNumber} Offset {pageIndexFromZero * rowNumber}";
            return dataTable;
        }

        /// <summary>
        /// 分页查询（所有）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataTable"></param>
        /// <param name="tableName"></param>
        /// <param name="pageIndexFromZero"></param>
        /// <param name="rowNumber"></param>
        /// <returns></returns>
        public static DataTable<T> Select<T>(this DataTable<T> dataTable, string tableName, int pageIndexFromZero, int rowNumber)
        {
            // Limit：查询返回的行数; offset：指定SELECT语句开始查询的数据偏移量。默认情况下偏移量为0。
            dataTable.Template = $"select * from {tableName} Limit {rowNumber} Offset {pageIndexFromZero * rowNumber}";
            // Unlike the overload above, the caller gives the table name, which is placed into the
            // SQL text as is, so it can read a table whose name differs from T.
            return dataTable;
        }

        /// <summary>
        /// 查询总数
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static DataTable<T> Count<T>(this DataTable<T> dataTable)
        {
            string tableName = typeof(T).Name;
            // This replaces any earlier Select template with a count query whose single column is
            // aliased Count.
            dataTable.Template = $"select count(*) as Count from {tableName}";
            return dataTable;
        }

        /// <summary>
        /// 查询指定列
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static DataTable<T> Select<T, R>(this DataTable<T> dataTable, Expression<Func<T, R>> expression)
        {
            string tableName = typeof(T).Name;
            // A single member, as in x => x.Key, selects one column.
            MemberExpression me = expression.Body as MemberExpression;
            if (me != null)
            {
                dataTable.Template = $"select {me.Member.Name} from {tableName}";
            }
            else
            {
                // An anonymous type, as in x => new { x.Key, x.Value }, lists its members, giving
                // "select Key,Value from DBUserConfig".
                NewExpression ne = expression.Body as NewExpression;
                if (ne != null)
                {
                    string selectedCloumn = string.Empty;
                    ReadOnlyCollection<MemberInfo>? members = ne.Members;
                    if (members != null)
                    {
                        // The predicate always returns false, so Any visits every member and
                        // appends each name followed by a comma.
                        _ = members.Any(x =>
                        {
                            selectedCloumn += x.Name + ",";
                            return false;
                        });
                    }

                    // Drops the trailing comma; when there are no members the column list is
                    // empty.
                    selectedCloumn = selectedCloumn.TrimEnd(',');
                    dataTable.Template = $"select {selectedCloumn} from {tableName}";
                }
            }

            // If the body is neither a member nor a new expression, Template is left as it was.
            return dataTable;
        }

        /// <summary>
        /// 查询指定列
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static DataTable<T> Select<T, R>(this DataTable<T> dataTable, Expression<Func<T, R>> expression, int pageIndexFromZero, int rowNumber)
        {
            string tableName = typeof(T).Name;
            MemberExpression me = expression.Body as MemberExpression;
            if (me != null)
            {
                // Same as the single-column case above, plus the Limit/Offset paging used by the
                // other paging overloads.
                dataTable.Template = $"select {me.Member.Name} from {tableName} Limit {rowNumber} Offset {pageIndexFromZero * rowNumber}";
            }
            else
            {
                NewExpression ne = expression.Body as NewExpression;
                if (ne != null)
                {
                    string selectedCloumn = string.Empty;
                    ReadOnlyCollection<MemberInfo>? members = ne.Members;
                    if (members != null)
                    {
                        _ = members.Any(x =>
                        {
                            selectedCloumn += x.Name + ",";
                            return false;
                        });
                    }

                    selectedCloumn = selectedCloumn.TrimEnd(',');
                    dataTable.Template = $"select {selectedCloumn} from {tableName} Limit {rowNumber} Offset {pageIndexFromZero * rowNumber}";
                }
            }

            return dataTable;
        }

        /// <summary>
        /// 添加条件
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static DataTable<T> Where<T>(this DataTable<T> dataTable, Expression<Func<T, bool>> expression)
        {
            dataTable.HasWhere = true; // where条件目前只使用一次，只有在这里使用了where条件后，后面的方法才可以继续追加Where条件。
            // The body must be one comparison with a member on the left; other shapes throw
            // InvalidCastException here.
            BinaryExpression be = (BinaryExpression)expression.Body;
            MemberExpression left = (MemberExpression)be.Left;
            object? obj = be.Right.Evaluate();
            string op = be.NodeType.ToSqlSymbol();
            // In SQL, = NULL never matches, so == null becomes IS NULL and != null becomes IS NOT
            // NULL. Other operators keep their symbol.
            if (obj == null)
            {
                string nullOp = be.NodeType == ExpressionType.Equal ? "IS" : be.NodeType == ExpressionType.NotEqual ? "IS NOT" : op;
                dataTable.sqlBuilder.Where($"{left.Member.Name} {nullOp} NULL");
            }
            else
            {
                // A GUID-based name keeps parameters unique when Where is called more than once,
                // so two conditions never both bind the same name.
                string paramName = "w" + Guid.NewGuid().ToString("N");
                var parameters = new Dapper.DynamicParameters();
                parameters.Add(paramName, obj);
                dataTable.sqlBuilder.Where($"{left.Member.Name} {op} @{paramName}", parameters);
            }
            return dataTable;
        }

        /// <summary>
        /// 排序（升序）
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static DataTable<T> OrderBy<T, R>(this DataTable<T> dataTable, Expression<Func<T, R>> expression)
        {
            // Records one column name; the ascending or descending direction comes from IsAsc,
            // which this method leaves unchanged.
            dataTable.HasOrderBy = true;
            MemberExpression me = (MemberExpression)expression.Body;
            dataTable.sqlBuilder.OrderBy(me.Member.Name);
            return dataTable;
        }

        /// <summary>
        /// 排序（降序）
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static DataTable<T> OrderByDesc<T, R>(this DataTable<T> dataTable, Expression<Func<T, R>> expression)
        {
            // Clears IsAsc before delegating, so the shared OrderBy records the column as
            // descending.
            dataTable.IsAsc = false;
            return dataTable.OrderBy(expression);
        }
        #endregion
    }
}
