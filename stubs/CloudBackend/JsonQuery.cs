// Part of the cloud backend stand-in: evaluates the stored items against a filter tree
// ({"$and":[..]}, {"$or":[..]}, {"$not":f}, {"Field":{"$gt":v}}, {"Field":v}), sorts and projects them, and reads the
// mobile service's $filter text (eq ne gt ge lt le, and, or, not, parentheses, literals) into the same tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudBackend
{
    /// <summary>
    /// Only the six comparisons, and, or, not, parentheses and literals are read from a $filter.
    /// OData also defines functions such as startswith and arithmetic operators such as add; here
    /// these end in a FormatException. Numbers always come back as doubles, and a string literal
    /// with the datetime prefix comes back as a UTC date.
    /// </summary>
    internal static class JsonQuery
    {
        public static bool Matches(JObject item, JObject filter)
        {
            if (filter == null)
            {
                return true;
            }

            foreach (var clause in filter.Properties())
            {
                bool ok;
                switch (clause.Name)
                {
                    case "$and": ok = clause.Value.All(f => Matches(item, (JObject)f)); break;
                    case "$or": ok = clause.Value.Any(f => Matches(item, (JObject)f)); break;
                    case "$not": ok = !Matches(item, (JObject)clause.Value); break;
                    default: ok = FieldMatches(item.GetValue(clause.Name, StringComparison.OrdinalIgnoreCase), clause.Value); break;
                }

                if (!ok)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool FieldMatches(JToken value, JToken condition)
        {
            var operators = condition as JObject;
            if (operators == null || !operators.Properties().All(p => p.Name.StartsWith("$")))
            {
                return Compare(value, condition) == 0;
            }

            foreach (var op in operators.Properties())
            {
                var other = op.Value;
                bool ok;
                switch (op.Name)
                {
                    case "$eq": ok = Compare(value, other) == 0; break;
                    case "$ne": ok = Compare(value, other) != 0; break;
                    case "$gt": ok = Compare(value, other) > 0; break;
                    case "$gte": ok = Compare(value, other) >= 0; break;
                    case "$lt": ok = Compare(value, other) < 0; break;
                    case "$lte": ok = Compare(value, other) <= 0; break;
                    case "$in": ok = other.Any(v => Compare(value, v) == 0); break;
                    case "$nin": ok = !other.Any(v => Compare(value, v) == 0); break;
                    default: throw new InvalidOperationException("Unknown operator " + op.Name);
                }

                if (!ok)
                {
                    return false;
                }
            }

            return true;
        }

        public static int Compare(JToken a, JToken b)
        {
            bool aNull = a == null || a.Type == JTokenType.Null, bNull = b == null || b.Type == JTokenType.Null;
            if (aNull || bNull)
            {
                return aNull == bNull ? 0 : (aNull ? -1 : 1);
            }

            if (a.Type == JTokenType.Date || b.Type == JTokenType.Date)
            {
                return ToUtc(a).CompareTo(ToUtc(b));
            }

            if ((a.Type == JTokenType.Integer || a.Type == JTokenType.Float) && (b.Type == JTokenType.Integer || b.Type == JTokenType.Float))
            {
                return ((double)a).CompareTo((double)b);
            }

            if (a.Type == JTokenType.Boolean || b.Type == JTokenType.Boolean)
            {
                return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            return string.Compare((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
        }

        private static DateTime ToUtc(JToken value)
        {
            if (value.Type == JTokenType.Date)
            {
                var date = (DateTime)value;
                return date.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date.ToUniversalTime();
            }

            return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public static IEnumerable<JObject> Sort(IEnumerable<JObject> items, JObject sort)
        {
            if (sort == null)
            {
                return items;
            }

            IOrderedEnumerable<JObject> ordered = null;
            foreach (var key in sort.Properties())
            {
                var name = key.Name;
                Func<JObject, JToken> selector = i => i.GetValue(name, StringComparison.OrdinalIgnoreCase);
                var comparer = Comparer<JToken>.Create(Compare);
                bool descending = (int)key.Value < 0;
                ordered = ordered == null
                    ? (descending ? items.OrderByDescending(selector, comparer) : items.OrderBy(selector, comparer))
                    : (descending ? ordered.ThenByDescending(selector, comparer) : ordered.ThenBy(selector, comparer));
            }

            return ordered ?? items;
        }

        public static JObject Project(JObject item, JObject fields)
        {
            if (fields == null)
            {
                return item;
            }

            var result = new JObject();
            foreach (var field in fields.Properties().Where(f => (int)f.Value > 0))
            {
                var property = item.Properties().FirstOrDefault(p => string.Equals(p.Name, field.Name, StringComparison.OrdinalIgnoreCase));
                if (property != null)
                {
                    result[property.Name] = property.Value;
                }
            }

            return result;
        }

        private static readonly Regex Token = new Regex(@"\s*(?:(?<str>(?<prefix>datetime|guid|datetimeoffset)?'(?:[^']|'')*')|(?<num>-?\d+(?:\.\d+)?)|(?<id>[A-Za-z_$][\w.$]*)|(?<p>[()]))");
        private static readonly string[] Comparisons = { "eq", "ne", "gt", "ge", "lt", "le" };

        /// <summary>Reads an OData $filter expression into a filter tree.</summary>
        public static JObject ParseODataFilter(string text)
        {
            var tokens = new List<Match>();
            for (var m = Token.Match(text); m.Success && m.Length > 0; m = m.NextMatch())
            {
                tokens.Add(m);
            }

            int position = 0;
            var result = ParseOr(tokens, ref position);
            if (position != tokens.Count)
            {
                throw new FormatException("Unexpected token in $filter: " + tokens[position].Value.Trim());
            }

            return result;
        }

        private static JObject ParseOr(List<Match> tokens, ref int position)
        {
            var parts = new JArray(ParseAnd(tokens, ref position));
            while (IsWord(tokens, position, "or"))
            {
                position++;
                parts.Add(ParseAnd(tokens, ref position));
            }

            return parts.Count == 1 ? (JObject)parts[0] : new JObject { { "$or", parts } };
        }

        private static JObject ParseAnd(List<Match> tokens, ref int position)
        {
            var parts = new JArray(ParseUnary(tokens, ref position));
            while (IsWord(tokens, position, "and"))
            {
                position++;
                parts.Add(ParseUnary(tokens, ref position));
            }

            return parts.Count == 1 ? (JObject)parts[0] : new JObject { { "$and", parts } };
        }

        private static JObject ParseUnary(List<Match> tokens, ref int position)
        {
            if (IsWord(tokens, position, "not"))
            {
                position++;
                return new JObject { { "$not", ParseUnary(tokens, ref position) } };
            }

            if (tokens[position].Groups["p"].Value == "(")
            {
                position++;
                var inner = ParseOr(tokens, ref position);
                position++;
                return inner;
            }

            var field = tokens[position++].Groups["id"].Value;
            var op = tokens[position++].Groups["id"].Value;
            if (field.Length == 0 || !Comparisons.Contains(op))
            {
                throw new FormatException("Expected a comparison in $filter");
            }

            var value = Literal(tokens[position++]);
            return new JObject { { field, new JObject { { op == "eq" ? "$eq" : op == "ne" ? "$ne" : op == "ge" ? "$gte" : op == "le" ? "$lte" : "$" + op, value } } } };
        }

        private static JToken Literal(Match token)
        {
            if (token.Groups["str"].Success)
            {
                var raw = token.Groups["str"].Value.Substring(token.Groups["prefix"].Length);
                var text = raw.Substring(1, raw.Length - 2).Replace("''", "'");
                return token.Groups["prefix"].Value.StartsWith("datetime") ? new JValue(ToUtc(new JValue(text))) : new JValue(text);
            }

            if (token.Groups["num"].Success)
            {
                return new JValue(double.Parse(token.Groups["num"].Value, CultureInfo.InvariantCulture));
            }

            var word = token.Groups["id"].Value;
            return word == "null" ? JValue.CreateNull() : new JValue(word == "true");
        }

        private static bool IsWord(List<Match> tokens, int position, string word)
        {
            return position < tokens.Count && tokens[position].Groups["id"].Value == word;
        }
    }
}
