/*
 * Adjusts the SQL local store for Azure items so that an empty Guid stands for no value: filters
 * on it test for null, and its native id is an empty string.
 */
using System;

namespace Telerik.Windows.Cloud.Azure
{
    internal class AzureLocalStorageProvider<T> : WinCoreSQLProvider<T> where T : ISynchronizableCloudItem, new() 
    {
        public AzureLocalStorageProvider(string databaseName)
            : base(databaseName)
        { 
        }

        protected override string GetEqualityOperator(object forValue, bool inverted)
        {
            if (forValue is Guid)
            {
                // The inverted flag flips the test, so Guid.Empty gives IS NULL normally and IS
                // NOT NULL when inverted.
                if ((Guid)forValue == Guid.Empty)
                {
                    if (inverted == false)
                    {
                        return "IS NULL";
                    }
                    else
                    {
                        return "IS NOT NULL";
                    }
                }
            }

            // Non-Guid values and non-empty Guids use the base operator.
            return base.GetEqualityOperator(forValue, inverted);
        }

        protected override object GetNativeId(Guid id)
        {
            if (id == Guid.Empty)
            {
                return string.Empty;
            }

            return base.GetNativeId(id);
        }
    }
}
