// Stand-in: part of the EF6 provider for PostgreSQL written for this project (see
// PgProviderServices.cs). Turns query and modification command trees into PostgreSQL SQL.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;

namespace Obedar.Stubs
{
    internal sealed class PgSqlGenerator
    {
        /// <summary>
        /// One SELECT being built. Without a select list the rows are those of the FROM clause and
        /// Columns names each column of the element by its property path.
        /// </summary>
        private sealed class Select
        {
            public string From, Where, GroupBy, OrderBy, Limit, Offset;
            public bool Distinct;
            public List<KeyValuePair<string, string>> Columns = new List<KeyValuePair<string, string>>();
            public List<KeyValuePair<string, string>> List;

            public bool IsPlainFrom
            {
                get { return List == null && Where == null && GroupBy == null && OrderBy == null && Limit == null && Offset == null && !Distinct; }
            }

            public List<KeyValuePair<string, string>> Output
            {
                get { return List ?? Columns; }
            }

            public override string ToString()
            {
                var output = Output;
                string sql = "SELECT " + (Distinct ? "DISTINCT " : "") +
                    string.Join(", ", output.Select((c, i) => c.Value + " AS c" + (i + 1)));
                if (From != null) sql += " FROM " + From;
                if (Where != null) sql += " WHERE " + Where;
                if (GroupBy != null) sql += " GROUP BY " + GroupBy;
                if (OrderBy != null) sql += " ORDER BY " + OrderBy;
                if (Limit != null) sql += " LIMIT " + Limit;
                if (Offset != null) sql += " OFFSET " + Offset;
                return sql;
            }
        }

        private readonly bool literals;
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> scope = new Dictionary<string, List<KeyValuePair<string, string>>>();
        private int aliases;

        /// <summary>
        /// Constants become parameters, except for migrations, whose statements carry no parameters.
        /// </summary>
        public PgSqlGenerator(bool literals)
        {
            this.literals = literals;
        }

        public Dictionary<string, DbConstantExpression> Parameters = new Dictionary<string, DbConstantExpression>();

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public static string TypeName(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int16: case PrimitiveTypeKind.Byte: return "smallint";
                case PrimitiveTypeKind.Int32: return "integer";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Decimal: return "numeric";
                case PrimitiveTypeKind.Double: return "double precision";
                case PrimitiveTypeKind.Boolean: return "boolean";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.Binary: return "bytea";
                default: return "text";
            }
        }

        private static string Table(EntitySetBase set)
        {
            var entitySet = (EntitySet)set;
            return Quote(entitySet.Schema ?? set.EntityContainer.Name) + "." + Quote(entitySet.Table ?? set.Name);
        }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                return Relation(query.Query).ToString();
            }
            var modification = (DbModificationCommandTree)tree;
            var target = ((DbScanExpression)modification.Target.Expression).Target;
            scope[modification.Target.VariableName] = target.ElementType.Members.OfType<EdmProperty>()
                .Select(p => new KeyValuePair<string, string>(p.Name, Quote(p.Name))).ToList();
            string table = Table(target);

            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                string sql = "INSERT INTO " + table + (clauses.Count == 0 ? " DEFAULT VALUES" :
                    " (" + string.Join(", ", clauses.Select(c => Scalar(c.Property))) + ") VALUES (" +
                    string.Join(", ", clauses.Select(c => Scalar(c.Value))) + ")");
                return sql + Returning(insert.Returning);
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return "UPDATE " + table + " SET " +
                    string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Scalar(c.Property) + " = " + Scalar(c.Value))) +
                    " WHERE " + Scalar(update.Predicate) + Returning(update.Returning);
            }
            return "DELETE FROM " + table + " WHERE " + Scalar(((DbDeleteCommandTree)tree).Predicate);
        }

        private string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + string.Join(", ", Flatten(returning, "").Select(c => c.Value));
        }

        private string NewAlias()
        {
            return "t" + (++aliases);
        }

        /// <summary>
        /// Makes the select a subquery of a new select, whose columns are the old output.
        /// </summary>
        private Select Wrap(Select inner)
        {
            return Subquery(inner.ToString(), inner.Output);
        }

        /// <summary>
        /// A select from the query, whose columns c1, c2 ... carry the paths of the query's output.
        /// </summary>
        private Select Subquery(string query, List<KeyValuePair<string, string>> output)
        {
            string alias = NewAlias();
            return new Select
            {
                From = "(" + query + ") AS " + alias,
                Columns = output.Select((c, i) => new KeyValuePair<string, string>(c.Key, alias + ".c" + (i + 1))).ToList()
            };
        }

        private Select Bind(DbExpressionBinding binding, Func<Select, bool> mustWrap)
        {
            Select select = Relation(binding.Expression);
            if (mustWrap(select))
            {
                select = Wrap(select);
            }
            scope[binding.VariableName] = select.Columns;
            return select;
        }

        /// <summary>
        /// A FROM item for a join: a plain table or join as it is, anything else as a subquery.
        /// </summary>
        private string JoinItem(DbExpressionBinding binding, List<KeyValuePair<string, string>> columns)
        {
            Select select = Relation(binding.Expression);
            bool plain = select.IsPlainFrom;
            if (!plain)
            {
                select = Wrap(select);
            }
            string prefix = binding.VariableName;
            columns.AddRange(select.Columns.Select(c => new KeyValuePair<string, string>(c.Key.Length == 0 ? prefix : prefix + "." + c.Key, c.Value)));
            scope[prefix] = select.Columns;
            return plain && select.From.Contains(" JOIN ") ? "(" + select.From + ")" : select.From;
        }

        private Select Relation(DbExpression e)
        {
            Select select;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var set = ((DbScanExpression)e).Target;
                    string alias = NewAlias();
                    return new Select
                    {
                        From = Table(set) + " AS " + alias,
                        Columns = set.ElementType.Members.OfType<EdmProperty>()
                            .Select(p => new KeyValuePair<string, string>(p.Name, alias + "." + Quote(p.Name))).ToList()
                    };
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    select = Bind(filter.Input, s => s.List != null || s.GroupBy != null || s.Limit != null || s.Offset != null || s.Distinct);
                    string predicate = Scalar(filter.Predicate);
                    select.Where = select.Where == null ? predicate : "(" + select.Where + ") AND " + predicate;
                    return select;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    select = Bind(project.Input, s => s.List != null || s.Distinct);
                    select.List = Flatten(project.Projection, "");
                    return select;
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    select = Bind(sort.Input, s => s.List != null || s.Limit != null || s.Offset != null || s.Distinct);
                    select.OrderBy = OrderBy(sort.SortOrder);
                    return select;
                case DbExpressionKind.Skip:
                    var skip = (DbSkipExpression)e;
                    select = Bind(skip.Input, s => s.List != null || s.Limit != null || s.Offset != null || s.Distinct);
                    select.OrderBy = OrderBy(skip.SortOrder);
                    select.Offset = Scalar(skip.Count);
                    return select;
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    select = Relation(limit.Argument);
                    if (select.Limit != null)
                    {
                        select = Wrap(select);
                    }
                    select.Limit = Scalar(limit.Limit);
                    return select;
                case DbExpressionKind.Distinct:
                    select = Relation(((DbDistinctExpression)e).Argument);
                    if (select.OrderBy != null || select.Limit != null || select.Offset != null || select.Distinct)
                    {
                        select = Wrap(select);
                    }
                    select.List = select.Output;
                    select.Distinct = true;
                    return select;
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    select = Relation(group.Input.Expression);
                    if (select.List != null || select.GroupBy != null || select.Limit != null || select.Offset != null || select.Distinct)
                    {
                        select = Wrap(select);
                    }
                    select.OrderBy = null;
                    scope[group.Input.VariableName] = select.Columns;
                    scope[group.Input.GroupVariableName] = select.Columns;
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties.Select(p => p.Name).ToList();
                    var keys = group.Keys.Select(Scalar).ToList();
                    if (keys.Count > 0)
                    {
                        select.GroupBy = string.Join(", ", keys);
                    }
                    select.List = keys.Concat(group.Aggregates.Select(Aggregate))
                        .Select((sql, i) => new KeyValuePair<string, string>(names[i], sql)).ToList();
                    return select;
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    var join = (DbJoinExpression)e;
                    select = new Select();
                    string left = JoinItem(join.Left, select.Columns);
                    string right = JoinItem(join.Right, select.Columns);
                    string kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " :
                        e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                    select.From = left + kind + right + " ON " + Scalar(join.JoinCondition);
                    return select;
                case DbExpressionKind.CrossJoin:
                    select = new Select();
                    var inputs = ((DbCrossJoinExpression)e).Inputs.Select(i => JoinItem(i, select.Columns)).ToList();
                    select.From = string.Join(" CROSS JOIN ", inputs);
                    return select;
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    var apply = (DbApplyExpression)e;
                    select = new Select();
                    string outer = JoinItem(apply.Input, select.Columns);
                    Select inner = Wrap(Relation(apply.Apply.Expression));
                    select.Columns.AddRange(inner.Columns.Select(c => new KeyValuePair<string, string>(
                        c.Key.Length == 0 ? apply.Apply.VariableName : apply.Apply.VariableName + "." + c.Key, c.Value)));
                    scope[apply.Apply.VariableName] = inner.Columns;
                    select.From = outer + (e.ExpressionKind == DbExpressionKind.CrossApply
                        ? " CROSS JOIN LATERAL " + inner.From : " LEFT OUTER JOIN LATERAL " + inner.From + " ON TRUE");
                    return select;
                case DbExpressionKind.UnionAll:
                    var union = (DbUnionAllExpression)e;
                    Select first = Relation(union.Left);
                    return Subquery(first + " UNION ALL " + Relation(union.Right), first.Output);
                case DbExpressionKind.NewInstance:
                    // A collection of rows written out, such as EF's single-row table.
                    var rows = ((DbNewInstanceExpression)e).Arguments.Select(a => new Select { Columns = Flatten(a, "") }).ToList();
                    if (rows.Count == 1)
                    {
                        return rows[0];
                    }
                    return Subquery(string.Join(" UNION ALL ", rows), rows[0].Columns);
                // Expression kinds not handled here, such as Intersect or Except, throw
                // NotSupportedException, whereas the Npgsql provider translates them.
                default:
                    throw new NotSupportedException("The PostgreSQL stand-in does not translate " + e.ExpressionKind + ".");
            }
        }

        private string OrderBy(IList<DbSortClause> clauses)
        {
            return string.Join(", ", clauses.Select(c => Scalar(c.Expression) + (c.Ascending ? " ASC" : " DESC")));
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var function = ((DbFunctionAggregate)aggregate).Function;
            string name = function.Name.ToUpperInvariant();
            if (name == "BIGCOUNT" || name == "LONGCOUNT") name = "COUNT";
            if (name == "AVERAGE") name = "AVG";
            string argument = aggregate.Arguments.Count == 0 ? "*" : Scalar(aggregate.Arguments[0]);
            return "CAST(" + name + "(" + (((DbFunctionAggregate)aggregate).Distinct ? "DISTINCT " : "") + argument + ") AS " + TypeName(aggregate.ResultType) + ")";
        }

        /// <summary>
        /// The columns of a value, by property path: one for a primitive value, all of them for a row.
        /// </summary>
        private List<KeyValuePair<string, string>> Flatten(DbExpression e, string path)
        {
            if (!(e.ResultType.EdmType is RowType))
            {
                return new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(path, Scalar(e)) };
            }
            var instance = e as DbNewInstanceExpression;
            if (instance != null)
            {
                var properties = ((RowType)e.ResultType.EdmType).Properties;
                return instance.Arguments.SelectMany((a, i) => Flatten(a, Join(path, properties[i].Name))).ToList();
            }
            string prefix;
            var columns = Resolve(e, out prefix);
            return columns.Where(c => c.Key == prefix || c.Key.StartsWith(prefix + ".") || prefix.Length == 0)
                .Select(c => new KeyValuePair<string, string>(Join(path, c.Key.Substring(prefix.Length).TrimStart('.')), c.Value)).ToList();
        }

        private static string Join(string path, string name)
        {
            return path.Length == 0 ? name : name.Length == 0 ? path : path + "." + name;
        }

        /// <summary>
        /// The columns a chain of property accesses on a variable reaches, and the chain's path.
        /// </summary>
        private List<KeyValuePair<string, string>> Resolve(DbExpression e, out string path)
        {
            path = "";
            while (e.ExpressionKind == DbExpressionKind.Property)
            {
                var property = (DbPropertyExpression)e;
                path = Join(property.Property.Name, path);
                e = property.Instance;
            }
            return scope[((DbVariableReferenceExpression)e).VariableName];
        }

        private string Scalar(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Constant((DbConstantExpression)e);
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + TypeName(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Property:
                case DbExpressionKind.VariableReference:
                    string path;
                    var columns = Resolve(e, out path);
                    return columns.First(c => c.Key == path).Value;
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Plus: return Binary(e, " + ");
                case DbExpressionKind.Minus: return Binary(e, " - ");
                case DbExpressionKind.Multiply: return Binary(e, " * ");
                case DbExpressionKind.Divide: return Binary(e, " / ");
                case DbExpressionKind.Modulo: return Binary(e, " % ");
                case DbExpressionKind.Not:
                    return "(NOT " + Scalar(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.UnaryMinus:
                    return "(-" + Scalar(((DbUnaryExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Scalar(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Cast:
                    return "CAST(" + Scalar(((DbCastExpression)e).Argument) + " AS " + TypeName(e.ResultType) + ")";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Text(like.Argument) + " LIKE " + Text(like.Pattern) +
                        (like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Scalar(like.Escape)) + ")";
                case DbExpressionKind.Case:
                    var @case = (DbCaseExpression)e;
                    return "CASE" + string.Concat(@case.When.Select((w, i) => " WHEN " + Scalar(w) + " THEN " + Scalar(@case.Then[i]))) +
                        " ELSE " + Scalar(@case.Else) + " END";
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return "(" + Scalar(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Scalar)) + "))";
                case DbExpressionKind.IsEmpty:
                    return "(NOT EXISTS (" + Relation(((DbIsEmptyExpression)e).Argument) + "))";
                case DbExpressionKind.Element:
                    return "(" + Relation(((DbElementExpression)e).Argument) + ")";
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                default:
                    throw new NotSupportedException("The PostgreSQL stand-in does not translate " + e.ExpressionKind + ".");
            }
        }

        private string Binary(DbExpression e, string op)
        {
            var binary = (DbBinaryExpression)e;
            return "(" + Text(binary.Left) + op + Text(binary.Right) + ")";
        }

        /// <summary>
        /// A string lower-cased, so that comparisons ignore case as under SQL Server's default
        /// collation, which the project's code was written for; any other value as it is.
        /// </summary>
        private string Text(DbExpression e)
        {
            return Lower(e.ResultType, Scalar(e));
        }

        private static string Lower(TypeUsage type, string sql)
        {
            var primitive = type.EdmType as PrimitiveType;
            return primitive != null && primitive.PrimitiveTypeKind == PrimitiveTypeKind.String ? "LOWER(" + sql + ")" : sql;
        }

        private string Constant(DbConstantExpression constant)
        {
            if (!literals)
            {
                string name = "constant" + Parameters.Count;
                Parameters[name] = constant;
                return "@" + name;
            }
            object value = constant.Value;
            if (value is string) return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is bool) return (bool)value ? "TRUE" : "FALSE";
            if (value is byte[]) return "'\\x" + BitConverter.ToString((byte[])value).Replace("-", "") + "'::bytea";
            if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'::timestamp";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private string Function(DbFunctionExpression e)
        {
            var args = e.Arguments.Select(Scalar).ToList();
            var text = args.Select((sql, i) => Lower(e.Arguments[i].ResultType, sql)).ToList();
            if (e.Function.NamespaceName != "Edm")
            {
                return e.Function.Name + "(" + string.Join(", ", args) + ")";
            }
            switch (e.Function.Name)
            {
                case "ToLower": return "LOWER(" + args[0] + ")";
                case "ToUpper": return "UPPER(" + args[0] + ")";
                case "Trim": return "TRIM(" + args[0] + ")";
                case "Length": return "CHAR_LENGTH(" + args[0] + ")";
                case "Concat": return "(" + args[0] + " || " + args[1] + ")";
                // Contains, StartsWith and EndsWith compare lower-cased text, so they ignore case,
                // unlike the Npgsql provider's translations.
                case "Contains": return "(STRPOS(" + text[0] + ", " + text[1] + ") > 0)";
                case "StartsWith": return "(LEFT(" + text[0] + ", CHAR_LENGTH(" + text[1] + ")) = " + text[1] + ")";
                case "EndsWith": return "(RIGHT(" + text[0] + ", CHAR_LENGTH(" + text[1] + ")) = " + text[1] + ")";
                case "TruncateTime": return "DATE_TRUNC('day', " + args[0] + ")";
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "Abs": return "ABS(" + args[0] + ")";
                case "Year": case "Month": case "Day": case "Hour": case "Minute":
                    return "CAST(EXTRACT(" + e.Function.Name.ToUpperInvariant() + " FROM " + args[0] + ") AS integer)";
                // Edm functions outside this list, such as Substring, Replace or Round, throw
                // NotSupportedException, whereas the Npgsql provider translates them.
                default:
                    throw new NotSupportedException("The PostgreSQL stand-in does not translate the function " + e.Function.Name + ".");
            }
        }
    }
}
