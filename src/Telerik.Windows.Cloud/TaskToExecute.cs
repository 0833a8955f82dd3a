namespace Telerik.Windows.Cloud
{
	// Summary:
	//     Defines tasks for the application to execute from the marketplace's "Open app"
	//     button.
	public enum TaskToExecute
	{
		// Summary:
		//     No task.
		None = 0,
		//
		// Summary:
		//     Show the marketplace detail page.
		MarketplaceDetail = 1,
		//
		// Summary:
		//     Open the internet explorer browser.
		WebBrowser = 2,
		//
		// Summary:
		//     Just launches the application.
		AppNavigation = 3,
		// Names the notification control uses for the same tasks.
		MarketPlaceAppDetailsTask = MarketplaceDetail,
		WebBrowserTask = WebBrowser,
		NavigateInApp = AppNavigation,
	}
}
