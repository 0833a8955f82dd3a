/*
 * Implements ICloudService<T> on an EverliveApp taken from CloudProvider.Current.NativeConnection
 * when the service is constructed. Every operation builds a fluent request through
 * WorkWith().Data<T>() and awaits it. A failed TryExecuteAsync result is rethrown as its Error.
 * Successful writes report each item to the caller's SynchronizationProgress. Reads return items
 * changed after a given time by another synchronization id, oldest change first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Handlers.Common;
using SyriLin.Sdk.Core.Model.Base;
using SyriLin.Sdk.Core.Query.Definition.Filtering;
using SyriLin.Sdk.Core.Query.Definition.Filtering.Array;
using SyriLin.Sdk.Core.Query.Definition.Sorting;
using SyriLin.Sdk.Core.Result;

using System.Threading.Tasks;
using SyriLin.Sdk.Core.Facades.Write;

namespace Telerik.Windows.Cloud
{
    internal class EverliveCloudService<T> : ICloudService<T> where T : SynchronizableDataItem
    {
        private EverliveApp everliveApp;

        public EverliveCloudService()
        {
            // The as cast leaves the field null when the native connection is not an EverliveApp.
            everliveApp = CloudProvider.Current.NativeConnection as EverliveApp;
        }

        #region ICloudService<T> Members

        async Task ICloudService<T>.CreateAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            var createItemsResult = await this.everliveApp.WorkWith().Data<T>().Create(items).ExecuteAsync();

            // Results are paired with items by position. The enumerator is advanced once before
            // the loop so that Current already holds the first result: with items A, B, C, A gets
            // the first result, B the second and C the third.
            var createResultsEnumerator = createItemsResult.GetEnumerator();
            createResultsEnumerator.MoveNext();
            foreach (var item in items)
            {
                item.OnItemUpdatedOnServer(createResultsEnumerator.Current);
                // A newly created item is recorded as an Update action, not as Synchronized.
                progress.RecordItemAction(item, SynchronizationAction.Update);

                createResultsEnumerator.MoveNext();
            }
        }

        async Task<T> ICloudService<T>.GetItemAsync(Guid id)
        {
            return await this.everliveApp.WorkWith().Data<T>().GetById(id).ExecuteAsync();
        }

        async Task ICloudService<T>.UpdateAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (T item in items)
            {
                // Each item is sent in its own request, one after another. If one fails, the items
                // before it are already recorded and the items after it are not sent.
                var updateResult = await this.everliveApp.WorkWith().Data<T>().Update(item).TryExecuteAsync();

                if (updateResult.Success)
                {
                    // An update has no server result to apply, so the item is passed an empty
                    // CreateResultItem.
                    item.OnItemUpdatedOnServer(new SyriLin.Sdk.Core.Model.Result.CreateResultItem());
                    progress.RecordItemAction(item, SynchronizationAction.Synchronized);
                }
                else
                {
                    throw updateResult.Error;
                }
            }
        }

        async Task ICloudService<T>.DeleteAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            List<object> ids = new List<object>();

            foreach (T item in items)
            {
                ids.Add(item.Id);
            }

            // All ids go into a single request whose Id field must be in the list.
            ArrayCondition condition = new ArrayCondition();
            condition.FieldName = "Id";
            condition.Operator = ArrayConditionOperator.In;
            condition.Values = ids;

            var deleteResult = await this.everliveApp.WorkWith().Data<T>().Delete().Where(condition).TryExecuteAsync();

            if (!deleteResult.Success)
            {
                throw deleteResult.Error;
            }

            // Progress is recorded only after the whole delete has succeeded, so a failure records
            // no item.
            foreach (var item in items)
            {
                progress.RecordItemAction(item, SynchronizationAction.Delete);
            }
        }

        async Task<IEnumerable<T>> ICloudService<T>.GetAllItemsAsync(DateTime modifiedAfter, Guid sid)
        {
            // The ModifiedAt comparison is strict, so an item stamped exactly at modifiedAfter is
            // excluded. Items carrying the given synchronization id are also excluded.
            var itemsResult = await this.everliveApp.WorkWith().Data<T>().GetAll().Where(item => item.SynchronizationId != sid && item.ModifiedAt > modifiedAfter).OrderBy(item => item.ModifiedAt).TryExecuteAsync();

            if (itemsResult.Success)
            {
                return itemsResult.Value;
            }
            else
            {
                throw itemsResult.Error;
            }
        }

        async Task<IEnumerable<T>> ICloudService<T>.GetAllItemsAsync(DateTime modifiedAfter, Guid sid, Expression<Func<T, bool>> additionalExpression)
        {
            // The second Where narrows the base filter with the caller's expression, and ordering
            // is applied after both filters.
            var itemsResult = await this.everliveApp.WorkWith().Data<T>().GetAll().Where(item => item.SynchronizationId != sid && item.ModifiedAt > modifiedAfter)
                .Where(additionalExpression).OrderBy(item => item.ModifiedAt).TryExecuteAsync();

            if (itemsResult.Success)
            {
                return itemsResult.Value;
            }
            else
            {
                throw itemsResult.Error;
            }
        }

        async Task<IEnumerable<T>> ICloudService<T>.GetAllItemsIDsAsync()
        {
            // Only the Id field is requested, so the returned items serve as an id list.
            var itemsResult = await this.everliveApp.WorkWith().Data<T>().GetAll().IncludeFields(item => item.Id).TryExecuteAsync();

            if (itemsResult.Success)
            {
                return itemsResult.Value;
            }
            else
            {
                throw itemsResult.Error;
            }
        }

        async Task<IEnumerable<T>> ICloudService<T>.GetAllItemsIDsAsync(Expression<Func<T, bool>> additionalExpression)
        {
            // The caller's filter is applied before the result is limited to the Id field.
            var itemsResult = await this.everliveApp.WorkWith().Data<T>().GetAll().Where(additionalExpression).IncludeFields(item => item.Id).TryExecuteAsync();

            if (itemsResult.Success)
            {
                return itemsResult.Value;
            }
            else
            {
                throw itemsResult.Error;
            }
        }

        #endregion
    }
}
