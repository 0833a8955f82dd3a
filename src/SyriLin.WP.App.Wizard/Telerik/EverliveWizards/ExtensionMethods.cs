/*
 * Provides string helpers that build URL-encoded query or form strings from a NameValueCollection.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Telerik.EverliveWizards
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Emits every value of every key as key=value pairs joined by &amp;. Only values are
        /// encoded, not keys. For example, {a:[1,2], b:[x y]} gives "?a=1&amp;a=2&amp;b=x+y". A
        /// null or keyless collection returns an empty string with no question mark.
        /// </summary>
        public static string ToQueryString(this NameValueCollection collection, bool startWithQuestionMark = true)
        {
            if (collection == null || !collection.HasKeys())
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            if (startWithQuestionMark)
            {
                sb.Append("?");
            }

            int i = 0;
            foreach (string key in collection.Keys)
            {
                int j = 0;
                string[] values = collection.GetValues(key);
                foreach (string value in values)
                {
                    sb.Append(key).Append("=").Append(value.UrlEncode());
                    // Adds a separator only between values, so the result never ends with &.
                    if (++j < values.Length)
                    {
                        sb.Append("&");
                    }
                }

                if (++i < collection.Keys.Count)
                {
                    sb.Append("&");
                }
            }

            return sb.ToString();
        }

        public static string UrlEncode(this string source)
        {
            return HttpUtility.UrlEncode(source);
        }
    }
}
