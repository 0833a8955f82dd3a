/*
 * Wizard context for this product that can carry a fixed target MVC version. The two constructors
 * without a TargetMvcVersion leave it undetermined, and GetTargetMvcVersion then reads it from the
 * project. The two constructors that take one chain to those and record it. The overrides hand
 * this product's ProductInfo and configuration object to the base context.
 */
using System;
using Telerik.VSX;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardFramework;
using Telerik.VSX.Web;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    class KendoUIMvcWizardContext : WizardContextUIComponentsBase
    {
        private readonly TargetMvcVersion targetMvcVersion;

        /// <summary>
        /// Set only by the constructors that take a TargetMvcVersion; it tells a fixed
        /// default(TargetMvcVersion) apart from a version that was never given.
        /// </summary>
        readonly bool targetMvcDetermined;

        public KendoUIMvcWizardContext(IProjectWrap project, IServiceProvider serviceProvider)
            : base(project, serviceProvider)
        {
        }

        public KendoUIMvcWizardContext(IProjectWrap project, IServiceProvider serviceProvider, Version targetFramework)
            : base(project, serviceProvider, targetFramework)
        {
        }

        public KendoUIMvcWizardContext(IProjectWrap project, IServiceProvider serviceProvider, TargetMvcVersion targetMvc)
            : this(project, serviceProvider)
        {
            // The chained constructor runs first; the readonly fields are assigned afterwards in
            // this body.
            this.targetMvcVersion = targetMvc;
            this.targetMvcDetermined = true;
        }

        public KendoUIMvcWizardContext(IProjectWrap project, IServiceProvider serviceProvider, Version targetFramework, TargetMvcVersion targetMvc)
            : this(project, serviceProvider, targetFramework)
        {
            this.targetMvcVersion = targetMvc;
            this.targetMvcDetermined = true;
        }

        public TargetMvcVersion GetTargetMvcVersion()
        {
            if (this.targetMvcDetermined)
            {
                return this.targetMvcVersion;
            }

            // Only a ProjectWrap can report its MVC version; any other project type yields
            // default(TargetMvcVersion).
            var project = this.Project as ProjectWrap;
            if (project == null)
            {
                return default(TargetMvcVersion);
            }

            return project.GetMvcVersion();
        }
        
        protected override ProductInfo GetProductInfo()
        {
            return KendoUIMvcProductInfo.Get();
        }

        protected override ConfigurationBase CreateConfiguration()
        {
            return new KendoUIMvcConfiguration();
        }
    }
}
