/*
 * Cloud user item that holds username and password text.
 */
namespace Telerik.Windows.Cloud
{
    public interface ICloudUser : ICloudDataItem
    {
        string Username { get; set; }
        string Password { get; set; }
    }
}
