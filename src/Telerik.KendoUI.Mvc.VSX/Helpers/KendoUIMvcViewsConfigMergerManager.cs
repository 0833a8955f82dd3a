using Telerik.VSX.Web.WebConfigMerger;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	/// <summary>
	/// Offers extra merger for the kendo ui views
	/// </summary>
	class KendoUIMvcViewsConfigMergerManager : MergerManager
	{
		/// <summary>
		/// Keeps every base merger and adds one for the Razor view namespaces, so the base call
		/// must stay first.
		/// </summary>
		protected override void InitializeMergers()
		{
			// Include all base mergers:
			base.InitializeMergers();
			this.AddMergers();
		}

		private void AddMergers()
		{
			// Merges the namespaces node under system.web.webPages.razor pages with the generic
			// node merger.
			this.AddMerger("/configuration/system.web.webPages.razor/pages/namespaces", new MergerDefinition<GenericNodeMerger>());
		}
	}
}
