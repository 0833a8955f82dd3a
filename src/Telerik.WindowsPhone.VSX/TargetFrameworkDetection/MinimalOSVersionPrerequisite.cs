/*
 * A prerequisite met when the operating system version is at least a given minimum. The public
 * constructor reads the version from a real EnvironmentWrapper, and the internal one accepts any
 * IEnvironmentWrapper in its place. A null minimum is rejected at construction.
 */
using System;
using Telerik.VSX.Internal;

namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    class MinimalOSVersionPrerequisite : Prerequisite
    {
        readonly IEnvironmentWrapper environmentOperator;
        readonly Version minimalOSVersion;

        public MinimalOSVersionPrerequisite(string name, Version minimalOSVersion)
            : this(name, minimalOSVersion, new EnvironmentWrapper())
        {
        }

        internal MinimalOSVersionPrerequisite(string name, Version minimalOSVersion, IEnvironmentWrapper environmentOperator)
            : base(name)
        {
            // A null minimum throws here. A null environment wrapper is not checked and would only
            // fail when the check runs.
            if (minimalOSVersion == null)
            {
                throw new ArgumentNullException("Minimal OS version should not be null.");
            }

            this.environmentOperator = environmentOperator;
            this.minimalOSVersion = minimalOSVersion;
        }

        protected override bool CheckIsPrerequisiteMet()
        {
            // For example, OS 6.2.9200 against a minimum of 6.2 passes, because a Version with an
            // undefined build sorts lower than one with a build.
            return (this.environmentOperator.OperatingSystemVersion >= this.minimalOSVersion);
        }
    }
}
