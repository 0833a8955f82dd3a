/*
 * Local SQL storage for one synchronizable item type T, built on a single Context opened from the
 * database name. The store, update and delete methods stage every item in the context, commit once
 * with SaveChangesAsync, and only then report each item to the SynchronizationProgress. The query
 * methods build SQL text from the type name and the virtual GetEqualityOperator and GetNativeId
 * helpers, then run OnObjectRetrievedFromLocalDataBase on each returned row. A second table keyed
 * by content type id holds the latest synchronization date, and PurgeDataBase empties both tables.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Telerik.Storage.Extensions;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Represents the storage service for each store collection.
    /// </summary>
    /// <typeparam name="T">The type of the objects that will be synchronized.</typeparam>
    internal class WinCoreSQLProvider<T> : ILocalStorage<T> where T : ISynchronizableCloudItem, new()
    {
        /// <summary>
        /// Shared by every method here, so all staged inserts, updates and deletes go through this
        /// one context until its next SaveChangesAsync.
        /// </summary>
        Context sqlContext;
        readonly Dictionary<Type, bool> createdTables = new Dictionary<Type, bool>();

        public WinCoreSQLProvider(string databaseName)
        {
            this.sqlContext = new Context(databaseName);
        }

        /// <summary>
        /// Returns the context's query over T as is: unlike the Get methods it applies no IsDeleted
        /// filter and does not call OnObjectRetrievedFromLocalDataBase.
        /// </summary>
        public IQueryable<T> LocalDatabase
        {
            get
            {
                return this.sqlContext.GetAll<T>();
            }
        }

        /// <summary>
        /// Progress is recorded only after the save completes, so if SaveChangesAsync throws, no
        /// item is reported as created.
        /// </summary>
        public async Task StoreAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (var item in items)
            {
                // Runs on each item before Insert stages it, so the staged object is the prepared
                // one.
                item.PrepareForStoringLocally();
                this.sqlContext.Insert<T>(item);
            }
            await this.sqlContext.SaveChangesAsync();

            foreach (var item in items)
            {
                progress.RecordItemAction(item, SynchronizationAction.CreatedLocally);
            }
        }

        public async Task UpdateAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (var item in items)
            {
                item.PrepareForStoringLocally();
                this.sqlContext.Update<T>(item);
            }
            await this.sqlContext.SaveChangesAsync();

            foreach (var item in items)
            {
                progress.RecordItemAction(item, SynchronizationAction.UpdatedLocally);
            }
        }

        /// <summary>
        /// Unlike StoreAsync and UpdateAsync, items are passed to Delete without calling
        /// PrepareForStoringLocally first.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (var item in items)
            {
                this.sqlContext.Delete<T>(item);
            }
            await this.sqlContext.SaveChangesAsync();

            foreach (var item in items)
            {
                progress.RecordItemAction(item, SynchronizationAction.DeletedLocally);
            }
        }

        public async Task<IEnumerable<T>> GetAllItemsAsync()
        {
            // A null result from the context becomes an empty array, so callers get an empty
            // sequence rather than null.
            var items = await this.sqlContext.GetAsync<T>("SELECT * FROM " + this.GetTableNameFromType(typeof(T)) + " WHERE IsDeleted='0';");
            if (items == null)
            {
                return new T[0];
            }

            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items;
        }

        /// <summary>
        /// Selects only the Id and LocalStorageId columns, so the other properties of the returned
        /// items hold whatever the context leaves in unselected columns.
        /// </summary>
        public async Task<IEnumerable<T>> GetAllItemsIDsAsync()
        {
            // Guid.Empty is boxed and never null, so GetEqualityOperator returns "<>" here and the
            // filter keeps rows whose Id differs from the quoted Guid.Empty.
            var items = await this.sqlContext.GetAsync<T>("SELECT Id, LocalStorageId FROM " + this.GetTableNameFromType(typeof(T)) +
                " WHERE IsDeleted = '0' AND Id " + this.GetEqualityOperator(Guid.Empty, true) + " " + this.GetNativeId(Guid.Empty) + ";");

            if (items == null)
            {
                return new T[0];
            }

            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items;
        }

        public async Task<IEnumerable<T>> GetAllDeletedItemsAsync()
        {
            var items = await this.sqlContext.GetAsync<T>("SELECT * FROM " + this.GetTableNameFromType(typeof(T)) +
                " WHERE IsDeleted='1' AND Id " + this.GetEqualityOperator(Guid.Empty, true) + " " + this.GetNativeId(Guid.Empty) + ";");

            if (items == null)
            {
                return new T[0];
            }

            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items;
        }

        /// <summary>
        /// The inverse of GetAllDeletedItemsAsync: inverted is false, so the operator is "=" and
        /// only deleted rows whose Id equals Guid.Empty are returned.
        /// </summary>
        public async Task<IEnumerable<T>> GetAllDeletedLocalOnlyItemsAsync()
        {
            var items = await this.sqlContext.GetAsync<T>("SELECT * FROM " + this.GetTableNameFromType(typeof(T)) +
                " WHERE IsDeleted='1' AND Id " + this.GetEqualityOperator(Guid.Empty, false) + " " + this.GetNativeId(Guid.Empty) + ";");

            if (items == null)
            {
                return new T[0];
            }

            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items;
        }

        public async Task<IEnumerable<T>> GetAllModifiedItemsAsync()
        {
            var items = await this.sqlContext.GetAsync<T>("SELECT * FROM " + this.GetTableNameFromType(typeof(T)) +
                " WHERE IsDeleted='0' AND IsObjectModifiedLocally='1'" +
                "AND Id " + this.GetEqualityOperator(Guid.Empty, true) + " " + this.GetNativeId(Guid.Empty) + ";");

            if (items == null)
            {
                return new T[0];
            }

            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items;
        }

        /// <summary>
        /// Same "=" Guid.Empty test as GetAllDeletedLocalOnlyItemsAsync, but for rows with
        /// IsDeleted='0'.
        /// </summary>
        public async Task<IEnumerable<T>> GetLocalNewItemsAsync()
        {
            var items = await this.sqlContext.GetAsync<T>("SELECT * FROM " + this.GetTableNameFromType(typeof(T)) +
                " WHERE IsDeleted='0' AND Id " + this.GetEqualityOperator(Guid.Empty, false) + " " + this.GetNativeId(Guid.Empty) + ";");

            if (items == null)
            {
                return new T[0];
            }

            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items;
        }

        public async Task<T> GetItemAsync(Guid id)
        {
            return await this.GetItemCore(id);
        }

        private async Task<T> GetItemCore(Guid id)
        {
            // Deleted rows are excluded, so asking for the id of a soft-deleted item gives
            // default(T).
            var items = await this.sqlContext.GetAsync<T>("SELECT * FROM " + this.GetTableNameFromType(typeof(T)) +
                " WHERE IsDeleted='0' AND Id " + this.GetEqualityOperator(id, false) + " " + this.GetNativeId(id) + ";");

            if (items == null)
            {
                return default(T);
            }

            // The hook runs on every matching row, although only the first is returned.
            foreach (var item in items)
            {
                item.OnObjectRetrievedFromLocalDataBase();
            }

            return items.FirstOrDefault();
        }

        /// <summary>
        /// Uses the unqualified type name, so two types with the same Name in different namespaces
        /// map to the same table.
        /// </summary>
        private string GetTableNameFromType(Type t)
        {
            return t.Name;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b; null stays null, which string concatenation turns into an empty literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Works as an upsert: it first looks up a row with this content type id, then stages
        /// Insert if none was found or Update otherwise, and commits with one SaveChangesAsync.
        /// </summary>
        public async Task StoreLatestSyncDate(string contentTypeId, DateTime date)
        {
            var latestSynchronizationDates = await this.sqlContext.GetAsync<LatestSynchronizationDateHolder>("SELECT * FROM "
                + this.GetTableNameFromType(typeof(LatestSynchronizationDateHolder)) + " WHERE " +
                                                                                                "Id = '" + EscapeSqlLiteral(contentTypeId) + "';");
            if (latestSynchronizationDates == null || latestSynchronizationDates.Count() == 0)
            {
                this.sqlContext.Insert(new LatestSynchronizationDateHolder() { Id = contentTypeId, LatestSyncDate = date });
            }
            else
            {
                this.sqlContext.Update(new LatestSynchronizationDateHolder() { Id = contentTypeId, LatestSyncDate = date });
            }

            await this.sqlContext.SaveChangesAsync();
        }

        /// <summary>
        /// With no stored row, the result is DateTime.MinValue marked as UTC.
        /// </summary>
        public async Task<DateTime> GetLatestSyncDate(string contentTypeId)
        {
            var latestSynchronizationDates = await this.sqlContext.GetAsync<LatestSynchronizationDateHolder>("SELECT * FROM "
                + this.GetTableNameFromType(typeof(LatestSynchronizationDateHolder)) + " WHERE " +
                                                                                                "Id = '" + EscapeSqlLiteral(contentTypeId) + "';");
            if (latestSynchronizationDates == null)
            {
                return new DateTime(DateTime.MinValue.Ticks, DateTimeKind.Utc);
            }

            // The loop returns on its first element, so only the first matching row is used; its
            // ticks are kept and its kind is forced to UTC.
            foreach (var datesHolder in latestSynchronizationDates)
            {
                return new DateTime(datesHolder.LatestSyncDate.Ticks, DateTimeKind.Utc);
            }

            return new DateTime(DateTime.MinValue.Ticks, DateTimeKind.Utc);
        }

        /// <summary>
        /// Both DELETE statements have no WHERE clause, so the sync-date rows of every content type
        /// are removed, not only those tied to T.
        /// </summary>
        public async Task PurgeDataBase()
        {
            await sqlContext.GetScalarAsync<T>("DELETE FROM " + this.GetTableNameFromType(typeof(LatestSynchronizationDateHolder)) + ";");

            await sqlContext.GetScalarAsync<T>("DELETE FROM " + this.GetTableNameFromType(typeof(T)) + ";");
        }

        /// <summary>
        /// Formats the Guid with its default string form and wraps it in single quotes, so the
        /// result can be placed straight after the operator in the SQL text.
        /// </summary>
        protected virtual object GetNativeId(Guid id)
        {
            return string.Format("'{0}'", id);
        }

        /// <summary>
        /// A null value gives "IS NULL" or "IS NOT NULL", since "= NULL" matches no rows in SQL;
        /// any other value gives "=", or "&lt;&gt;" when inverted is true.
        /// </summary>
        protected virtual String GetEqualityOperator(Object forValue, bool inverted)
        {
            if (forValue == null)
            {
                return inverted ? "IS NOT NULL" : "IS NULL";
            }
            else
            {
                return (inverted ? "<>" : "=");
            }
        }
    }
}
