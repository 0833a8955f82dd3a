/*
 * Chooses the template for a feedback message by its sender: items flagged IsSentByDeveloper get
 * DeveloperMessageTemplate, and every other item gets UserMessageTemplate.
 */
using System.Windows;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    public class FeedbackTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UserMessageTemplate { get; set; }

        public DataTemplate DeveloperMessageTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The direct cast throws for items that do not implement ICloudFeedbackItem, and a
            // null item fails on the next line.
            ICloudFeedbackItem itemInstance = (ICloudFeedbackItem)item;
            if (itemInstance.IsSentByDeveloper)
            {
                return this.DeveloperMessageTemplate;
            }

            return this.UserMessageTemplate;
        }
    }
}
