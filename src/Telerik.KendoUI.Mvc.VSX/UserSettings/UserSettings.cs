namespace Telerik.KendoUI.Mvc.VSX.UserSettings
{
    using Telerik.VSX.UserSettings;

    /// <summary>
    /// Represents the user settings.
    /// </summary>
    internal class UserSettings : GeneralUserSettings
    {
        /// <summary>
        /// The user settings group name.
        /// </summary>
        private const string GroupName = "General\\ASP.NET MVC";

        /// <summary>
        /// The setting id for the last selected miscellanous assembly.
        /// </summary>
        private const string LastSelectedMiscAssemblySettingId = "KendoUIMvcLastSelectedMiscAssembly";

        /// <summary>
        /// The setting id for the per-product update check interval.
        /// </summary>
        private const string PerProductUpdateCheckIntervalSettingId = "KendoUIMvcPerProductUpdateCheckInterval";

        /// <summary>
        /// The setting id for ShouldCheckForOnlineUpdates.
        /// </summary>
        private const string ShouldCheckForOnlineUpdatesSettingId = "KendoUIMvcShouldCheckForOnlineUpdates";

        /// <summary>
        /// The setting id for ShouldUseInternalBuilds.
        /// </summary>
        private const string ShouldUseInternalBuildsSettingId = "KendoUIMvcShouldUseInternalBuilds";

        /// <summary>
        /// Gets or sets the last selected miscellanous assembly.
        /// </summary>
        public override string LastSelectedMiscAssembly
        {
            get
            {
                // An empty string is returned when no assembly has been stored yet.
                return this.GetValue<string>(LastSelectedMiscAssemblySettingId, string.Empty);
            }

            set
            {
                this.SetValue(LastSelectedMiscAssemblySettingId, value);
            }
        }

        /// <summary>
        /// Gets or sets the per-product update check interval.
        /// </summary>
        public override int PerProductUpdateCheckInterval
        {
            get
            {
                // A value of 1 is returned when no interval has been stored yet.
                return this.GetValue<int>(PerProductUpdateCheckIntervalSettingId, 1);
            }

            set
            {
                this.SetValue(PerProductUpdateCheckIntervalSettingId, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether should check for online updates.
        /// </summary>
        [UserSettingInfo(
        ShouldCheckForOnlineUpdatesSettingId,
        "Show me a message when a newer version is available on www.telerik.example",
        GroupName,
         true,
         SortOrder = 0,
         SubGroupName = "Notifications")]
        public override bool ShouldCheckForOnlineUpdates
        {
            get
            {
                // This default must match the true default in the UserSettingInfo attribute above,
                // or the options page and the getter will disagree before the user saves.
                return this.GetValue<bool>(ShouldCheckForOnlineUpdatesSettingId, true);
            }

            set
            {
                this.SetValue(ShouldCheckForOnlineUpdatesSettingId, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether should use internal builds.
        /// </summary>
        [UserSettingInfo(
        ShouldUseInternalBuildsSettingId,
        "Include Internal builds in Latest Version update and retrieval",
        GroupName,
         false,
         SortOrder = 1,
         SubGroupName = "Latest version retrieval")]
        public override bool ShouldUseInternalBuilds
        {
            get
            {
                // This default must match the false default in the UserSettingInfo attribute
                // above.
                return this.GetValue<bool>(ShouldUseInternalBuildsSettingId, false);
            }

            set
            {
                this.SetValue(ShouldUseInternalBuildsSettingId, value);
            }
        }
    }
}
