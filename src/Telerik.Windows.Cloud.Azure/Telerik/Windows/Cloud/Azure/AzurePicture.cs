using System;
using Newtonsoft.Json;

namespace Telerik.Windows.Cloud.Azure
{
    /// <summary>
    /// The Azure provider's default picture item: the ids of the picture file and its thumbnail; their addresses
    /// come from the current provider's file download URL.
    /// </summary>
    public class AzurePicture : AzureItem, ICloudPictureItem
    {
        public Guid PictureId { get; set; }

        public Guid PictureThumbnailId { get; set; }

        [JsonIgnore]
        public Uri PictureUri
        {
            get { return new Uri(CloudProvider.CurrentProvider.GetFileDownloadUrl(this.PictureId)); }
        }

        [JsonIgnore]
        public Uri PictureThumbnailUri
        {
            get { return new Uri(CloudProvider.CurrentProvider.GetFileDownloadUrl(this.PictureThumbnailId)); }
        }
    }
}
