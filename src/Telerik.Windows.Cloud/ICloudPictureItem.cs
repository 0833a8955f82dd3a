/*
 * Cloud data item that links a picture and its thumbnail by Guid, with read-only URIs for both.
 */
using System;

namespace Telerik.Windows.Cloud
{
	public interface ICloudPictureItem : ICloudDataItem
	{
		Guid PictureId { get; set; }
		Guid PictureThumbnailId { get; set; }
        Uri PictureUri { get; }
        Uri PictureThumbnailUri { get; }
	}
}
