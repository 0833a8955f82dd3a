// Stand-in for the backend SDK's query definitions (SyriLin.Sdk.Core.Query.*): the get-all request with where, order,
// field list and take, the conditions, and the translation of a LINQ predicate into the backend's filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyriLin.Sdk.Core.Handlers.Common;
using SyriLin.Sdk.Core.Query.Definition.Filtering;
using SyriLin.Sdk.Core.Query.Definition.Sorting;

namespace SyriLin.Sdk.Core.Query
{
    public class QueryRequest<T> : Request<IEnumerable<T>>
    {
        internal QueryRequest(IConnection app, string typeName, Func<JToken, IEnumerable<T>> read)
            : base(app, "GET", typeName, null, read)
        {
        }

        public QueryRequest<T> Where(Expression<Func<T, bool>> filter)
        {
            AddFilter(this.Headers, ExpressionFilter.Translate(filter));
            return this;
        }

        public QueryRequest<T> Where(Condition condition)
        {
            AddFilter(this.Headers, condition.ToFilter());
            return this;
        }

        public QueryRequest<T> OrderBy<TKey>(Expression<Func<T, TKey>> key)
        {
            return this.Sort(ExpressionFilter.FieldName(key.Body), SortDirection.Ascending);
        }

        public QueryRequest<T> Sort(string field, SortDirection direction)
        {
            JToken sort;
            if (!this.Headers.TryGetValue("X-Everlive-Sort", out sort))
            {
                this.Headers["X-Everlive-Sort"] = sort = new JObject();
            }

            sort[field] = direction == SortDirection.Ascending ? 1 : -1;
            return this;
        }

        public QueryRequest<T> SetSorting(SortingDefinition sorting)
        {
            return this.Sort(sorting.FieldName, sorting.Direction == Linq.Translators.OrderByDirection.Ascending ? SortDirection.Ascending : SortDirection.Descending);
        }

        public QueryRequest<T> IncludeFields(params Expression<Func<T, object>>[] fields)
        {
            this.Headers["X-Everlive-Fields"] = new JObject(fields.Select(f => new JProperty(ExpressionFilter.FieldName(f.Body), 1)));
            return this;
        }

        public QueryRequest<T> Take(int count)
        {
            this.Headers["X-Everlive-Take"] = count;
            return this;
        }

        internal static void AddFilter(Dictionary<string, JToken> headers, JObject filter)
        {
            JToken existing;
            headers["X-Everlive-Filter"] = headers.TryGetValue("X-Everlive-Filter", out existing) ? new JObject { { "$and", new JArray(existing, filter) } } : filter;
        }
    }

    internal static class ExpressionFilter
    {
        private static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.Equal, "$eq" }, { ExpressionType.NotEqual, "$ne" }, { ExpressionType.GreaterThan, "$gt" },
            { ExpressionType.GreaterThanOrEqual, "$gte" }, { ExpressionType.LessThan, "$lt" }, { ExpressionType.LessThanOrEqual, "$lte" },
        };

        private static readonly Dictionary<string, string> Mirrored = new Dictionary<string, string>
        {
            { "$eq", "$eq" }, { "$ne", "$ne" }, { "$gt", "$lt" }, { "$gte", "$lte" }, { "$lt", "$gt" }, { "$lte", "$gte" },
        };

        public static JObject Translate(LambdaExpression filter)
        {
            return Visit(filter.Body);
        }

        private static JObject Visit(Expression e)
        {
            var binary = e as BinaryExpression;
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                    return new JObject { { "$and", new JArray(Visit(binary.Left), Visit(binary.Right)) } };
                case ExpressionType.OrElse:
                    return new JObject { { "$or", new JArray(Visit(binary.Left), Visit(binary.Right)) } };
                case ExpressionType.Not:
                    return new JObject { { "$not", Visit(((UnaryExpression)e).Operand) } };
                case ExpressionType.MemberAccess:
                    return new JObject { { FieldName(e), true } };
            }

            string op;
            if (binary == null || !Operators.TryGetValue(e.NodeType, out op))
            {
                throw new NotSupportedException("The filter expression is not supported: " + e);
            }

            bool fieldOnLeft = UsesParameter(binary.Left);
            var field = FieldName(fieldOnLeft ? binary.Left : binary.Right);
            var value = Value(fieldOnLeft ? binary.Right : binary.Left);
            return new JObject { { field, new JObject { { fieldOnLeft ? op : Mirrored[op], value } } } };
        }

        /// <summary>The field an expression reads, e.g. item => item.Owner.Name gives "Owner.Name"; conversions and ToString() are looked through.</summary>
        public static string FieldName(Expression e)
        {
            while (e is UnaryExpression || (e is MethodCallExpression && ((MethodCallExpression)e).Method.Name == "ToString"))
            {
                e = e is UnaryExpression ? ((UnaryExpression)e).Operand : ((MethodCallExpression)e).Object;
            }

            var member = e as MemberExpression;
            if (member == null)
            {
                throw new NotSupportedException("Only members of the item can be queried: " + e);
            }

            var attribute = member.Member.GetCustomAttribute<JsonPropertyAttribute>();
            var name = attribute != null && attribute.PropertyName != null ? attribute.PropertyName : member.Member.Name;
            return member.Expression is ParameterExpression ? name : FieldName(member.Expression) + "." + name;
        }

        private static bool UsesParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        private static JToken Value(Expression e)
        {
            var value = Expression.Lambda(e).Compile().DynamicInvoke();
            return value == null ? JValue.CreateNull() : (value is IEnumerable && !(value is string) ? JArray.FromObject(value) : JToken.FromObject(value));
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

namespace SyriLin.Sdk.Core.Query.Definition.Filtering
{
    public abstract class Condition
    {
        internal abstract JObject ToFilter();
    }

    /// <summary>Compares one field with one value, e.g. new ValueCondition("UserId", ValueConditionOperator.EqualTo, id).</summary>
    public class ValueCondition : Condition
    {
        public ValueCondition(string fieldName, ValueConditionOperator conditionOperator, object value)
        {
            this.FieldName = fieldName;
            this.Operator = conditionOperator;
            this.Value = value;
        }

        public string FieldName { get; set; }

        public ValueConditionOperator Operator { get; set; }

        public object Value { get; set; }

        internal override JObject ToFilter()
        {
            var ops = new[] { "$eq", "$ne", "$gt", "$gte", "$lt", "$lte" };
            return new JObject { { this.FieldName, new JObject { { ops[(int)this.Operator], this.Value == null ? JValue.CreateNull() : JToken.FromObject(this.Value) } } } };
        }
    }

    public enum ValueConditionOperator
    {
        EqualTo,
        NotEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo
    }
}

namespace SyriLin.Sdk.Core.Query.Definition.Filtering.Array
{
    public enum ArrayConditionOperator
    {
        In,
        NotIn
    }

    /// <summary>The field's value is (or is not) one of Values.</summary>
    public class ArrayCondition : Condition
    {
        public string FieldName { get; set; }

        public ArrayConditionOperator Operator { get; set; }

        public IEnumerable<object> Values { get; set; }

        internal override JObject ToFilter()
        {
            var values = new JArray(this.Values.Select(v => v == null ? JValue.CreateNull() : JToken.FromObject(v)));
            return new JObject { { this.FieldName, new JObject { { this.Operator == ArrayConditionOperator.In ? "$in" : "$nin", values } } } };
        }
    }
}

namespace SyriLin.Sdk.Core.Query.Definition.Sorting
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }

    /// <summary>Orders a query by one field, e.g. new SortingDefinition("CreatedAt", OrderByDirection.Descending).</summary>
    public class SortingDefinition
    {
        public SortingDefinition(string fieldName, Linq.Translators.OrderByDirection direction)
        {
            this.FieldName = fieldName;
            this.Direction = direction;
        }

        public string FieldName { get; private set; }

        public Linq.Translators.OrderByDirection Direction { get; private set; }
    }
}

namespace SyriLin.Sdk.Core.Linq.Translators
{
    public enum OrderByDirection
    {
        Ascending,
        Descending
    }
}
