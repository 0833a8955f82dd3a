using System.Drawing;

namespace Telerik.WindowsPhone.VSX
{
    /// <summary>
    /// The icons and images the wizards and the product info show. Blank placeholders: the product's artwork is not part of the
    /// code base.
    /// </summary>
    internal static class ProjectResources
    {
        public static Image ConfigureProject { get { return Blank(); } }

        public static Image ConvertProject { get { return Blank(); } }

        public static Image UpgradeProject { get { return Blank(); } }

        public static Image NewProject { get { return Blank(); } }

        public static Image WizardFormBackground { get { return Blank(); } }

        public static Image ProductIcon { get { return Blank(); } }

        private static Image Blank()
        {
            return new Bitmap(1, 1);
        }
    }
}
