/*
 * Process-wide registry that maps an item Type to the one ISynchronizationContext that serves it.
 * RegisterContextForType builds a SynchronizationContext from a service provider's cloud service,
 * local storage and id provider. It stores that context and replaces any earlier entry for the
 * same type. GetContextForType looks the context up by Type and returns null when nothing is
 * registered. The dictionary is static, so every caller in the process shares the same
 * registrations.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Cloud
{
    public static class SynchronizationContextPool
    {
        private static readonly Dictionary<Type, ISynchronizationContext> contextPool;

        static SynchronizationContextPool()
        {
            SynchronizationContextPool.contextPool = new Dictionary<Type, ISynchronizationContext>();
        }

        /// <summary>
        /// Gets the synchronization context registered for a particular cloud item type, or null if no such context has
        /// been registered.
        /// </summary>
        /// <returns>SynchronizationContext object.</returns>
        public static SynchronizationContext<TItem> GetContextForType<TItem>()
            where TItem : ISynchronizableCloudItem
        {
            // The as cast yields null when no context is registered for TItem.
            return GetContextForType(typeof(TItem)) as SynchronizationContext<TItem>;
        }

        public static ISynchronizationContext GetContextForType(Type t)
        {
            // Rejects types that are not synchronizable cloud items before the lookup, so an
            // unrelated Type throws instead of returning null.
            if (!typeof(ISynchronizableCloudItem).IsAssignableFrom(t))
            {
                throw new InvalidOperationException("The provided type does not implement the ISynchronizableCloudItem interface.");
            }

			ISynchronizationContext result = null;
            if (contextPool.TryGetValue(t, out result))
            {
                return result;
            }

			return null;
        }

        public static void RegisterContextForType<TItem>(ISynchronizationServiceProvider<TItem> serviceProvider)
            where TItem : ISynchronizableCloudItem
        {
            var newContext = new SynchronizationContext<TItem>(serviceProvider.GetCloudService(), serviceProvider.GetLocalStorage(), serviceProvider.GetIdentificatorProvider());
            RegisterContextForType<TItem>(newContext);
        }

        private static void RegisterContextForType<TItem>(ISynchronizationContext context)
        {
            ISynchronizationContext currentContext = null;
            // The old entry is removed first so that the later Add succeeds, because
            // Dictionary.Add throws on a duplicate key. The replaced context is dropped without
            // being reset.
            if (contextPool.TryGetValue(typeof(TItem), out currentContext))
            {
                contextPool.Remove(typeof(TItem));
            }

            contextPool.Add(typeof(TItem), context);
        }
    }
}
