/*
 * Fixed English texts for the picture gallery's share and delete dialogs, exposed as read-only
 * static properties. Each getter returns the same literal every time, so no text here follows the
 * device language.
 */
namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// The texts of the picture gallery's share and delete dialogs.
    /// </summary>
    public static class CloudStringResources
    {
        public static string ShareMessageTitle
        {
            get { return "Share picture"; }
        }

        public static string ShareMessageContent
        {
            get { return "The picture is saved to your pictures library and then shared."; }
        }

        public static string ShareMessageConfirmation
        {
            get { return "Do not ask again"; }
        }

        public static string DeleteText
        {
            get { return "delete"; }
        }

        public static string CancelText
        {
            get { return "cancel"; }
        }

        public static string DeleteMessageTitle
        {
            get { return "Delete"; }
        }

        /// <summary>
        /// This and DeleteMultipleImagesMessage are separate texts for one picture and for several;
        /// nothing in this class chooses between them.
        /// </summary>
        public static string DeleteSingleImageMessage
        {
            get { return "This picture will be deleted."; }
        }

        public static string DeleteMultipleImagesMessage
        {
            get { return "These pictures will be deleted."; }
        }
    }
}
