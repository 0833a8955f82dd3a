/*
 * Supplies shared fixtures for the cloud tests: an xUnit collection definition, a lazily started
 * local backend server, and helpers that point the Everlive or Azure provider at that server. It
 * also declares the data item classes the tests store and synchronize. The server is created once
 * per process on first use, and each Init helper builds a new current provider. Most
 * synchronizable types raise a property-change notification from their setters, while SyncTrip and
 * SyncComment use plain auto-properties.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CloudBackend;
using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Model.Base;
using Telerik.Windows.Cloud;
using Telerik.Windows.Cloud.Azure;
using Xunit;

namespace Tests.Cloud
{
    /// <summary>
    /// This empty class is a marker: xUnit links each class marked [Collection("CloudLibrary")] to
    /// this definition and does not run them in parallel with each other.
    /// </summary>
    [CollectionDefinition("CloudLibrary")]
    public class CloudCollection
    {
    }

    /// <summary>One backend stand-in for all cloud tests; each test works under its own API key or item type.</summary>
    internal static class Backend
    {
        /// <summary>
        /// Binding a listener to port zero makes the OS pick an unused port. The listener is
        /// stopped again so that the backend can bind that same port.
        /// </summary>
        private static readonly Lazy<BackendServer> server = new Lazy<BackendServer>(() =>
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var backend = new BackendServer(port);
            backend.Start();
            // Because the service URL is set inside the lazy factory, any code that has read
            // Server has already redirected Everlive traffic to the local server.
            EverliveAppSettings.DefaultServiceUrl = "127.0.0.1:" + port;
            return backend;
        });

        public static BackendServer Server
        {
            get { return server.Value; }
        }

        public static ICloudProvider InitEverlive()
        {
            // Reading Server forces the lazy startup, so the service URL is in place before Init
            // builds the provider.
            var unused = Server;
            CloudProvider.Init(new EverliveProviderSettings { ApiKey = "test-app", UserType = typeof(TestUser), SettingsType = typeof(TestSettings) });
            return (ICloudProvider)CloudProvider.Current;
        }

        public static ICloudProvider InitAzure()
        {
            // Unlike the Everlive path, the Azure settings take the server's base address
            // directly, and reading Server here starts the server if it has not started yet.
            CloudProvider.Init(new AzureProviderSettings { ServiceUri = Server.BaseAddress, ApiKey = "azure-key" });
            return (ICloudProvider)CloudProvider.Current;
        }

        public static string NewDatabase()
        {
            // A new GUID-named file for each call gives every synchronization context its own
            // local database in the temp folder.
            return Path.Combine(Path.GetTempPath(), "cloud-test-" + Guid.NewGuid().ToString("N") + ".db");
        }
    }

    public class TestUser : EverliveDataItem, ICloudUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string DisplayName { get; set; }
    }

    public class TestSettings : EverliveDataItem, ICloudSettings
    {
        public string Theme { get; set; }
    }

    public class Product : EverliveDataItem
    {
        public string Name { get; set; }
        public double Price { get; set; }
    }

    public class Feedback : EverliveDataItem, ICloudFeedbackItem
    {
        public bool IsSentByDeveloper { get; set; }
        public Guid UserId { get; set; }
        public object Message { get; set; }
        public bool IsNew { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class Notification : EverliveDataItem, ICloudNotificationItem
    {
        public object Title { get; set; }
        public object Message { get; set; }
        public TaskToExecute TaskToExecute { get; set; }
        public object TaskToExecuteArgs { get; set; }
        public bool IsActive { get; set; }
    }

    public class Meeting : EverliveAppointment
    {
        public bool IsPrivate { get; set; }
    }

    /// <summary>A synchronized record with change-tracked properties, as an application declares one.</summary>
    public class SyncNote : SynchronizableDataItem
    {
        private string title;
        private Guid folderId;

        public string Title
        {
            get { return this.title; }
            set { this.title = value; this.OnPropertyChanged(() => this.Title); }
        }

        /// <summary>
        /// The attribute names the related type and its key property. A SyncFolder finds its notes
        /// through this property when GetRelatedItems&lt;SyncNote&gt; is called on it.
        /// </summary>
        [Relation(typeof(SyncFolder), "Id")]
        public Guid FolderId
        {
            get { return this.folderId; }
            set { this.folderId = value; this.OnPropertyChanged(() => this.FolderId); }
        }
    }

    public class SyncFolder : SynchronizableDataItem
    {
        private string name;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; this.OnPropertyChanged(() => this.Name); }
        }
    }

    /// <summary>A record whose relation is optional: unset, it is null.</summary>
    public class SyncComment : SynchronizableDataItem
    {
        /// <summary>
        /// Being nullable, this property lets a comment carry no folder at all, and such a comment
        /// must not appear among a folder's related items.
        /// </summary>
        [Relation(typeof(SyncFolder), "Id")]
        public Guid? FolderId { get; set; }
    }

    public class AzureNote : AzureSynchronizableCloudItem
    {
        private string text;

        public string Text
        {
            get { return this.text; }
            // Azure items notify with a plain string property name, not with the expression form
            // the SynchronizableDataItem types use.
            set { this.text = value; this.OnPropertyChanged("Text"); }
        }
    }
}

namespace Tests.Cloud
{
    public class SyncTask : Telerik.Windows.Cloud.SynchronizableDataItem
    {
        private string title;

        public string Title
        {
            get { return this.title; }
            set { this.title = value; this.OnPropertyChanged(() => this.Title); }
        }
    }

    public class SyncTrip : Telerik.Windows.Cloud.SynchronizableDataItem
    {
        /// <summary>
        /// From, To and Order are plain auto-properties whose names are SQL keywords; these names
        /// are what the local-storage test stores and reads back.
        /// </summary>
        public string From { get; set; }
        public string To { get; set; }
        public int Order { get; set; }
    }

    public class SyncTag : Telerik.Windows.Cloud.SynchronizableDataItem
    {
        private string title;

        public string Title
        {
            get { return this.title; }
            set { this.title = value; this.OnPropertyChanged(() => this.Title); }
        }
    }
}
