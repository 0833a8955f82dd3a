/*
 * Base for a named condition whose check is evaluated once and then cached. The name must be
 * non-empty. Subclasses supply CheckIsPrerequisiteMet, and IsMet runs it on first read.
 */
using System;

namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    abstract class Prerequisite
    {
        readonly string name;
        /// <summary>
        /// Null until the first IsMet read, then it holds the cached result.
        /// </summary>
        bool? isMet;

        public Prerequisite(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Prerequisite name should not be null or empty.");
            }

            this.name = name;
        }

        public virtual bool IsMet
        {
            get
            {
                // The result is stored only after CheckIsPrerequisiteMet returns. If the check
                // throws, the next read tries again.
                if (this.isMet == null)
                {
                    this.isMet = CheckIsPrerequisiteMet();
                }

                return this.isMet.Value;
            }
        }

        public virtual string Name { get { return this.name; } }

        protected abstract bool CheckIsPrerequisiteMet();
    }
}
