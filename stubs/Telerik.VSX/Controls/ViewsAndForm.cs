// Plain stand-ins for the extension framework's wizard views (Telerik.VSX.Web.Controls.UI) and wizard form
// (Telerik.VSX.WizardEngine.UI): they hold what a view would show; the form's user is played by UserChoices.
using System;
using System.Collections.Generic;
using Telerik.VSX.Web.Helpers;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.VSX.Web.Controls.UI
{
    public interface IMasterPageEnsurerUI : IWizardControlUI
    {
        event EventHandler ShouldCreateMasterPageChanged;

        event EventHandler SelectedViewEngineChanged;

        bool ShouldCreateMasterPage { get; set; }

        ViewEngine SelectedViewEngine { get; set; }

        void SetVisible(bool visible);

        void SetViewEngines(IList<ViewEngine> viewEngines);

        void SetShouldShowViewEngineChoice(bool show);

        void SetViewEngineChoiceEnabled(bool enabled);
    }

    /// <summary>The user's choice: a view engine (or its name) ticks "create a layout" for that engine; false leaves it unticked.</summary>
    public class MasterPageEnsurerUI : IMasterPageEnsurerUI, Telerik.VSX.WizardEngine.UI.IUserChoiceView
    {
        private bool shouldCreateMasterPage;
        private ViewEngine selectedViewEngine;
        private IList<ViewEngine> viewEngines = new ViewEngine[0];

        public event EventHandler ShouldCreateMasterPageChanged;

        public event EventHandler SelectedViewEngineChanged;

        public bool ShouldCreateMasterPage
        {
            get { return this.shouldCreateMasterPage; }
            set { this.shouldCreateMasterPage = value; Raise(this.ShouldCreateMasterPageChanged, this); }
        }

        public ViewEngine SelectedViewEngine
        {
            get { return this.selectedViewEngine; }
            set { this.selectedViewEngine = value; Raise(this.SelectedViewEngineChanged, this); }
        }

        public void SetVisible(bool visible)
        {
        }

        public void SetViewEngines(IList<ViewEngine> viewEngines)
        {
            this.viewEngines = viewEngines;
        }

        public void TakeUserChoice(object choice)
        {
            if (choice is bool)
            {
                this.ShouldCreateMasterPage = (bool)choice;
                return;
            }

            var viewEngine = (ViewEngine)Enum.Parse(typeof(ViewEngine), choice.ToString(), true);
            if (!this.viewEngines.Contains(viewEngine))
            {
                throw new InvalidOperationException("The view engine " + viewEngine + " is not offered.");
            }

            this.SelectedViewEngine = viewEngine;
            this.ShouldCreateMasterPage = true;
        }

        public void SetShouldShowViewEngineChoice(bool show)
        {
        }

        public void SetViewEngineChoiceEnabled(bool enabled)
        {
        }

        internal static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }

    public interface IMasterPageSelectorUI : IWizardControlUI
    {
        event EventHandler ShouldUpdateAspxMasterPageChanged;

        event EventHandler ShouldUpdateRazorMasterPageChanged;

        bool Visible { get; set; }

        bool ShouldUpdateAspxMasterPage { get; set; }

        bool ShouldUpdateRazorMasterPage { get; set; }
    }

    public class MasterPageSelectorUI : IMasterPageSelectorUI
    {
        private bool shouldUpdateAspxMasterPage;
        private bool shouldUpdateRazorMasterPage;

        public event EventHandler ShouldUpdateAspxMasterPageChanged;

        public event EventHandler ShouldUpdateRazorMasterPageChanged;

        public bool Visible { get; set; }

        public bool ShouldUpdateAspxMasterPage
        {
            get { return this.shouldUpdateAspxMasterPage; }
            set { this.shouldUpdateAspxMasterPage = value; MasterPageEnsurerUI.Raise(this.ShouldUpdateAspxMasterPageChanged, this); }
        }

        public bool ShouldUpdateRazorMasterPage
        {
            get { return this.shouldUpdateRazorMasterPage; }
            set { this.shouldUpdateRazorMasterPage = value; MasterPageEnsurerUI.Raise(this.ShouldUpdateRazorMasterPageChanged, this); }
        }
    }
}

namespace Telerik.VSX.WizardEngine.UI
{
    /// <summary>A view that takes the user's choice itself; its control follows the view's events.</summary>
    public interface IUserChoiceView
    {
        void TakeUserChoice(object choice);
    }

    /// <summary>
    /// The wizard form. Headless, its pages are walked by the project configurator; UserChoices holds what the user picks,
    /// by field name (a skin name, a check box's bool, a distribution version, project names), and is left to the caller to clear.
    /// </summary>
    public class WizardForm : Telerik.WizardFramework.UI.IWizardUI
    {
        public static readonly Dictionary<string, object> UserChoices = new Dictionary<string, object>();

        /// <summary>The page on which the user presses Cancel (null: the user finishes the wizard); left to the caller to clear.</summary>
        public static string CancelOnPage { get; set; }

        public string Title { get; private set; }

        public static WizardForm Create(string title, System.Drawing.Image icon, System.Drawing.Image background)
        {
            return new WizardForm { Title = title };
        }
    }
}

namespace Telerik.WizardFramework.UI
{
    /// <summary>A wizard's window; headless, it only has its title.</summary>
    public interface IWizardUI
    {
        string Title { get; }
    }
}
