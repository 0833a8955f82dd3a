using System;
using Newtonsoft.Json;

namespace Telerik.Windows.Cloud.Azure
{
    /// <summary>
    /// Base of the items kept in the mobile service's tables: the row id, the id of the user who created the row
    /// (the service fills it) and the credentials that a user item carries.
    /// </summary>
    public class AzureItem : ICloudDataItem
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "createdBy")]
        public Guid CreatedBy { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Username { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Password { get; set; }

        public virtual Guid GetId()
        {
            Guid id;
            return Guid.TryParse(this.Id, out id) ? id : Guid.Empty;
        }
    }
}
