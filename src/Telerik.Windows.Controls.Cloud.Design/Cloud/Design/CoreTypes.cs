/*
 * Keeps two fixed lists of types behind read-only static properties: eight cloud control types and
 * an empty list of control part types. Each property returns the same list instance on every read.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Cloud.Design
{
    public static class CoreTypes
    {
        private static IEnumerable<Type> controlTypes = new List<Type>()
        {
            typeof(RadCloudLogin),
            typeof(RadCloudRegistration),
            typeof(RadCloudDataForm),
            typeof(RadCloudJumpList),
            typeof(RadCloudPictureGallery),
            typeof(RadCloudPictureUpload),
            typeof(RadCloudSettingsControl),
            typeof(RadCloudCalendar),
        };

        /// <summary>
        /// Left empty, so callers enumerating ControlPartTypes get no elements rather than null.
        /// </summary>
        private static IEnumerable<Type> controlPartsTypes = new List<Type>()
        {
        };

        public static IEnumerable<Type> ControlPartTypes
        {
            get { return controlPartsTypes; }
        }

        public static IEnumerable<Type> ControlTypes
        {
            get { return controlTypes; }
        }
    }
}
