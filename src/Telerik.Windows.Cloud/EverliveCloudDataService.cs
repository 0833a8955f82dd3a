using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SyriLin.Sdk.Core.Model.Base;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Provides access to the items of a given type through the Everlive provider.
    /// </summary>
    /// <typeparam name="T">The type of the data item which is <see cref="IDataItem"/></typeparam>
    public class EverliveCloudDataService<T> : ICloudDataService where T : SyriLin.Sdk.Core.Model.Interfaces.IDataItem
    {
        private EverliveProvider everliveProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="EverliveCloudDataService" /> class.
        /// </summary>
        public EverliveCloudDataService()
        {
            // The result is null when the current provider is not an EverliveProvider, and
            // GetItemsAsync would then fail.
            everliveProvider = CloudProvider.Current as EverliveProvider;

        }

        /// <summary>
        /// Asynchronous get operations.
        /// </summary>
        /// <returns>An asynchronous operation, containing a <see cref="IEnumerable"/> of <typeparamref name="T" />.</returns>
        public async Task<IEnumerable> GetItemsAsync()
        {
            // The filter is read at call time, so changing Filter affects later calls; when Filter
            // is not set, the provider receives no filter.
            return await this.everliveProvider.GetItemsAsync<T>(this.Filter);
        }

        /// <summary>
        /// Gets or sets the filter which is applied when the items are loaded.
        /// </summary>
        public Expression<Func<T, bool>> Filter
        {
            get;
            set;
        }


    }
}
