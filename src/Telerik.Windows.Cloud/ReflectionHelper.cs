/*
 * Copies the public instance property values of one object onto another, skipping any property the
 * caller's predicate rejects, and maps a type to its content type name.
 */
using System;

namespace Telerik.Windows.Cloud
{
    internal static class ReflectionHelper
    {
        public static void SyncObjectPropertyValues(object source, object target, Func<System.Reflection.PropertyInfo, bool> shouldIgnoreProperty)
        {
            var properties = target.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (var property in properties)
            {
                if (shouldIgnoreProperty(property))
                {
                    continue;
                }

                var sourceValue = property.GetValue(source);
                var existingValue = property.GetValue(target);
                
                // The != compares object references, so boxed value types always count as changed
                // and get rewritten, while properties without a setter are skipped.
                if (sourceValue != existingValue && property.CanWrite)
                {
                    property.SetValue(target, sourceValue);
                }
            }
        }

        public static string GetContentTypeNameForType(Type t)
        {
            return t.Name;
        }
    }
}
