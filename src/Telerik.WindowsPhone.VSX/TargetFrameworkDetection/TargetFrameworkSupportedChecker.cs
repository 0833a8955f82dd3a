/*
 * Pairs a target framework with a set of prerequisites and reports whether all of them are met and
 * the names of those that are not. Each prerequisite caches its own result, so repeated queries do
 * not recheck.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    class TargetFrameworkSupportedChecker
    {
        readonly Prerequisite[] prerequisites;

        public TargetFrameworkSupportedChecker(Version targetFramework, params Prerequisite[] prerequisites)
        {
            this.TargetFramework = targetFramework;
            this.prerequisites = prerequisites;
        }

        public virtual Version TargetFramework { get; private set; }

        public virtual bool CheckPrerequisitesMet()
        {
            // Stops at the first unmet prerequisite. An empty set counts as met.
            return this.prerequisites.All(x => x.IsMet);
        }

        public virtual IEnumerable<string> GetMissingPrerequisites()
        {
            // The query is deferred and runs again on each enumeration, reading the cached IsMet
            // values.
            return this.prerequisites.Where(x => !x.IsMet).Select(x => x.Name);
        }
    }
}
