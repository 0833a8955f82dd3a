/*
 * Stores the user settings under the "General\Windows Phone" group, each one under its own setting
 * id. Each getter reads the stored value with a fallback default and casts it, and each setter
 * writes the value straight back.
 */
using Telerik.VSX.UserSettings;

namespace Telerik.WindowsPhone.VSX.UserSettings
{
    class UserSettings : GeneralUserSettings
    {
        private const string GroupName = @"General\Windows Phone";

        private const string ShouldCheckForOnlineUpdatesSettingId = "WindowsPhoneShouldCheckForOnlineUpdates";
        private const string ShouldUseInternalBuildsSettingId = "WindowsPhoneShouldUseInternalBuilds";
        private const string PerProductUpdateCheckIntervalSettingId = "WindowsPhonePerProductUpdateCheckInterval";
        private const string LastSelectedMiscAssemblySettingId = "WindowsPhoneFLastSelectedMiscAssembly";

        /// <summary>
        /// The attribute's default of true matches the getter's fallback, so an unset value reads
        /// as on either way.
        /// </summary>
        [UserSettingInfo(ShouldCheckForOnlineUpdatesSettingId, "Show me a message when a newer version is available on www.vendor.example", GroupName, true, SortOrder = 0, SubGroupName = "Notifications")]
        public override bool ShouldCheckForOnlineUpdates
        {
            get { return (bool)GetValue(ShouldCheckForOnlineUpdatesSettingId, true); }
            set { SetValue(ShouldCheckForOnlineUpdatesSettingId, value); }
        }

        /// <summary>
        /// Internal builds default to off in both the attribute and the getter.
        /// </summary>
        [UserSettingInfo(ShouldUseInternalBuildsSettingId, "Include Internal builds in Latest Version update and retrieval", GroupName, false, SortOrder = 1, SubGroupName = "Latest version retrieval")]
        public override bool ShouldUseInternalBuilds
        {
            get { return (bool)GetValue(ShouldUseInternalBuildsSettingId, false); }
            set { SetValue(ShouldUseInternalBuildsSettingId, value); }
        }

        /// <summary>
        /// Unlike the two settings above, this one and LastSelectedMiscAssembly carry no
        /// UserSettingInfo attribute.
        /// </summary>
        public override int PerProductUpdateCheckInterval
        {
            get
            {
                // Reads as 1 when unset, and the cast requires the stored value to be an int.
                return (int)GetValue(PerProductUpdateCheckIntervalSettingId, 1);
            }
            set
            {
                SetValue(PerProductUpdateCheckIntervalSettingId, value);
            }
        }

        public override string LastSelectedMiscAssembly
        {
            get
            {
                // Returns an empty string when nothing has been stored.
                return (string)GetValue(LastSelectedMiscAssemblySettingId, string.Empty);
            }
            set
            {
                SetValue(LastSelectedMiscAssemblySettingId, value);
            }
        }
    }
}
