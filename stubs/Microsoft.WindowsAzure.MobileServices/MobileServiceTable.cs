// Stand-in for the mobile-service client library's tables: typed tables (insert, update, delete, lookup, queries whose
// Where predicates are sent as an OData $filter) and untyped tables over JSON objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceTable
    {
        private readonly MobileServiceClient client;

        internal MobileServiceTable(MobileServiceClient client, string tableName)
        {
            this.client = client;
            this.TableName = tableName;
        }

        public string TableName { get; private set; }

        /// <summary>Reads the rows matching an OData query such as "$filter=(name eq 'x')"; null reads all rows.</summary>
        public Task<JToken> ReadAsync(string query)
        {
            var parameters = string.IsNullOrEmpty(query) ? string.Empty
                : "?" + string.Join("&", query.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Select(p => p[0] + "=" + Uri.EscapeDataString(p.Length > 1 ? p[1] : string.Empty)));
            return this.client.SendAsync("GET", this.Path(null) + parameters, null);
        }

        public Task<JToken> InsertAsync(JObject instance)
        {
            return this.client.SendAsync("POST", this.Path(null), instance);
        }

        public Task<JToken> UpdateAsync(JObject instance)
        {
            return this.client.SendAsync("PATCH", this.Path(instance["id"]), instance);
        }

        public Task<JToken> DeleteAsync(JObject instance)
        {
            return this.client.SendAsync("DELETE", this.Path(instance["id"]), null);
        }

        internal string Path(object id)
        {
            return "tables/" + Uri.EscapeDataString(this.TableName) + (id == null ? string.Empty : "/" + Uri.EscapeDataString(id.ToString()));
        }
    }

    public class MobileServiceTable<T> : MobileServiceTable
    {
        private readonly MobileServiceClient client;

        internal MobileServiceTable(MobileServiceClient client)
            : base(client, typeof(T).Name)
        {
            this.client = client;
        }

        /// <summary>Inserts the item; the service's id and timestamps are written back into it.</summary>
        public async Task InsertAsync(T instance)
        {
            Populate(instance, await this.InsertAsync(Serialize(instance)));
        }

        public async Task UpdateAsync(T instance)
        {
            Populate(instance, await this.UpdateAsync(Serialize(instance)));
        }

        public Task DeleteAsync(T instance)
        {
            return this.DeleteAsync(Serialize(instance));
        }

        public async Task<T> LookupAsync(object id)
        {
            return (await this.client.SendAsync("GET", this.Path(id), null)).ToObject<T>(MobileServiceClient.Serializer);
        }

        public MobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new MobileServiceTableQuery<T>(this, new List<string>()).Where(predicate);
        }

        public Task<List<T>> ToListAsync()
        {
            return new MobileServiceTableQuery<T>(this, new List<string>()).ToListAsync();
        }

        private static JObject Serialize(T instance)
        {
            return JObject.FromObject(instance, MobileServiceClient.Serializer);
        }

        private static void Populate(T instance, JToken result)
        {
            using (var reader = result.CreateReader())
            {
                MobileServiceClient.Serializer.Populate(reader, instance);
            }
        }
    }

    public class MobileServiceTableQuery<T>
    {
        private readonly MobileServiceTable<T> table;
        private readonly List<string> filters;

        internal MobileServiceTableQuery(MobileServiceTable<T> table, List<string> filters)
        {
            this.table = table;
            this.filters = filters;
        }

        public MobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new MobileServiceTableQuery<T>(this.table, this.filters.Concat(new[] { ODataFilter.Translate(predicate.Body) }).ToList());
        }

        public async Task<List<T>> ToListAsync()
        {
            var query = this.filters.Count == 0 ? null : "$filter=" + string.Join(" and ", this.filters);
            var rows = await this.table.ReadAsync(query);
            return rows.Select(r => r.ToObject<T>(MobileServiceClient.Serializer)).ToList();
        }
    }

    /// <summary>Writes a LINQ predicate over an item as OData $filter text.</summary>
    internal static class ODataFilter
    {
        private static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.AndAlso, "and" }, { ExpressionType.OrElse, "or" }, { ExpressionType.Equal, "eq" }, { ExpressionType.NotEqual, "ne" },
            { ExpressionType.GreaterThan, "gt" }, { ExpressionType.GreaterThanOrEqual, "ge" }, { ExpressionType.LessThan, "lt" }, { ExpressionType.LessThanOrEqual, "le" },
        };

        private static readonly Dictionary<string, string> Mirrored = new Dictionary<string, string>
        {
            { "eq", "eq" }, { "ne", "ne" }, { "gt", "lt" }, { "ge", "le" }, { "lt", "gt" }, { "le", "ge" },
        };

        /// <summary>
        /// Only and/or, not, the six comparisons and bare members of the item are translated. Any
        /// other node, such as a string method call, throws NotSupportedException in this stub,
        /// while the library turns calls such as StartsWith or ToLower into OData functions.
        /// </summary>
        public static string Translate(Expression e)
        {
            if (e.NodeType == ExpressionType.Not)
            {
                return "not(" + Translate(((UnaryExpression)e).Operand) + ")";
            }

            if (e.NodeType == ExpressionType.MemberAccess && UsesParameter(e))
            {
                return "(" + Field(e) + " eq true)";
            }

            string op;
            var binary = e as BinaryExpression;
            if (binary == null || !Operators.TryGetValue(e.NodeType, out op))
            {
                throw new NotSupportedException("The filter expression is not supported: " + e);
            }

            if (op == "and" || op == "or")
            {
                return "(" + Translate(binary.Left) + " " + op + " " + Translate(binary.Right) + ")";
            }

            bool fieldOnLeft = UsesParameter(binary.Left);
            return "(" + Field(fieldOnLeft ? binary.Left : binary.Right) + " " + (fieldOnLeft ? op : Mirrored[op]) + " " + Literal(fieldOnLeft ? binary.Right : binary.Left) + ")";
        }

        private static string Field(Expression e)
        {
            while (e is UnaryExpression || (e is MethodCallExpression && ((MethodCallExpression)e).Method.Name == "ToString"))
            {
                e = e is UnaryExpression ? ((UnaryExpression)e).Operand : ((MethodCallExpression)e).Object;
            }

            var member = (MemberExpression)e;
            var contract = (JsonObjectContract)MobileServiceClient.Serializer.ContractResolver.ResolveContract(member.Member.DeclaringType);
            var property = contract.Properties.FirstOrDefault(p => p.UnderlyingName == member.Member.Name);
            return property != null ? property.PropertyName : member.Member.Name;
        }

        private static string Literal(Expression e)
        {
            var value = Expression.Lambda(e).Compile().DynamicInvoke();
            if (value == null) return "null";
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is DateTime)
            {
                var date = (DateTime)value;
                return "datetime'" + (date.Kind == DateTimeKind.Unspecified ? date : date.ToUniversalTime()).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "Z'";
            }

            if (value is string || value is Guid || value is Enum) return "'" + value.ToString().Replace("'", "''") + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool UsesParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        private class ParameterFinder : ExpressionVisitor
        {
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                this.Found = true;
                return node;
            }
        }
    }
}
