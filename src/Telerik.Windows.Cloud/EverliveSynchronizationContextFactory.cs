using System;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Factory for creating SynchronizationContext based on EverLive Specifics
    /// </summary>
    public class EverliveSynchronizationContextFactory
    {
        /// <summary>
        /// Gets the syncronization context.
        /// </summary>
        /// <typeparam name="T">Class Type Parameter</typeparam>
        /// <param name="settings">The settings.</param>
        /// <returns>Synchronization context.</returns>
        public SynchronizationContext<T> GetSynchronizationContext<T>(SynchronizationSettings settings) where T : SynchronizableDataItem, new()
        {
            // Contexts are pooled per type, so settings only take effect for the first call for a
            // given T; later calls return the pooled context unchanged.
            SynchronizationContext<T> context = SynchronizationContextPool.GetContextForType<T>();
            if (context == null)
            {
                // Registration creates the context from the provider, so it is fetched again
                // afterwards to set its resolution mode.
                SynchronizationContextPool.RegisterContextForType<T>(new EverliveSyncServiceProvider<T>(settings.LocalDatabaseName));

                context = SynchronizationContextPool.GetContextForType<T>();
                context.ResolutionMode = settings.ResolutionMode;
            }
            else
            {
                return context;
            }

            return context;
        }
    }
}
