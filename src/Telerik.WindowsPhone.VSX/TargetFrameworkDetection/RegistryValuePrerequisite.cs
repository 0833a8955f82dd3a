/*
 * Treats a prerequisite as met when a named registry value under a given key holds a non-empty
 * string. The public constructor reads from the local-machine hive, while the internal one accepts
 * any registry operator.
 */
namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    using Telerik.VSX.Helpers;

    internal class RegistryValuePrerequisite : Prerequisite
    {
        private readonly IRegistryOperator registryOperator;
        private readonly string registryKey;
        private readonly string registryValueName;

        public RegistryValuePrerequisite(string name, string registryKey, string registryValueName)
            : this(name, registryKey, registryValueName, RegistryWrapper.LocalMachine)
        {
        }

        internal RegistryValuePrerequisite(string name, string registryKey, string registryValueName, IRegistryOperator registryOperator)
            : base(name)
        {
            // Key and value name are checked when the object is built, and an empty or null one
            // throws ArgumentException. The registry operator is not checked.
            if (string.IsNullOrEmpty(registryKey))
            {
                throw new System.ArgumentException("Registry key should not be null or empty.");
            }

            if (string.IsNullOrEmpty(registryValueName))
            {
                throw new System.ArgumentException("Registry value name should not be null or empty.");
            }

            this.registryOperator = registryOperator;
            this.registryKey = registryKey;
            this.registryValueName = registryValueName;
        }

        protected override bool CheckIsPrerequisiteMet()
        {
            object value = this.registryOperator.GetValue(this.registryKey, this.registryValueName);
            // Only string values count. A null result, a number or any other non-string type gives
            // false, and so does an empty string.
            if (value is string)
            {
                string stringValue = value as string;
                return !string.IsNullOrEmpty(stringValue);
            }

            return false;
        }
    }
}
