/*
 * Starts BackendServer and runs three stages against it one after another: the Everlive provider,
 * the Azure provider, then AccountStep. Main blocks on each stage. Each provider stage calls
 * CloudProvider.Init with its own settings and reads CloudProvider.Current right after, so the
 * stages must not overlap. The classes at the end are the item shapes the stages store: a user, a
 * settings item, a product, and two synchronizable task items whose Title setters raise
 * property-change notifications.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudBackend;
using Microsoft.WindowsAzure.MobileServices;
using SyriLin.Sdk.Core;
using Telerik.Windows.Cloud;
using Telerik.Windows.Cloud.Azure;

/// <summary>
/// Starts the backend stand-in, then drives the cloud library: the Everlive provider (accounts, items, appointments,
/// offline sync), the Azure provider (tables, sync) and the account information of the account client.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        // The default port is 8765; a non-numeric first argument makes int.Parse throw before the
        // server starts.
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        using (var server = new BackendServer(port))
        {
            server.Start();
            // Host and port with no scheme. This is set before RunEverlive, the first code that
            // creates Everlive objects.
            EverliveAppSettings.DefaultServiceUrl = "127.0.0.1:" + port;
            Console.WriteLine("Backend stand-in at {0}", server.BaseAddress);
            // Wait wraps any failure in an AggregateException, which ends the program unhandled.
            RunEverlive().Wait();
            RunAzure(server.BaseAddress).Wait();
            AccountStep.Run(server.BaseAddress);
        }

        return 0;
    }

    private static async Task RunEverlive()
    {
        // UserType and SettingsType name the classes the provider uses for users and settings;
        // ExampleUser supplies the username, password and email fields.
        CloudProvider.Init(new EverliveProviderSettings { ApiKey = "example-app", UserType = typeof(ExampleUser), SettingsType = typeof(ExampleSettings) });
        var provider = (ICloudProvider)CloudProvider.Current;
        Console.WriteLine("Everlive provider initialised: logged in {0}, user type {1}", provider.IsLoggedIn, provider.UserType.Name);

        var user = new ExampleUser { Username = "maria", Password = "p@ss", Email = "maria@example.test" };
        // The arguments run left to right, so the second registration of the same user starts only
        // after the first one completes; its result shows how a duplicate is reported.
        Console.WriteLine("Register maria: {0}; again: {1}", await provider.CreateNewUserAsync(user), await provider.CreateNewUserAsync(user));
        Console.WriteLine("Log in with a wrong password: {0}", await provider.LoginAsync("maria", "wrong"));
        // CurrentUser is read only after the successful login, so it is not null here.
        Console.WriteLine("Log in: {0}, current user {1} ({2})", await provider.LoginAsync("maria", "p@ss"), provider.CurrentUser.Username, provider.CurrentUser.GetId());

        foreach (var name in new[] { "Apples", "Pears", "Plums" })
        {
            // Each price is the name's length: 6, 5 and 5.
            await provider.CreateDataItemAsync(new Product { Name = name, Price = name.Length });
        }

        var products = (await provider.GetItemsByTypeAsync(typeof(Product))).Cast<Product>().ToList();
        Console.WriteLine("Items: {0}", string.Join(", ", products.Select(p => p.Name + "=" + p.Price)));
        // With starting prices 6, 5 and 5, only the 6 passes the Price > 5 filter below. Setting
        // products[0] to 9 makes that item pass too, and products[1] is deleted. Which names these
        // are depends on the order the service returns.
        products[0].Price = 9;
        await provider.UpdateDataItemAsync(products[0]);
        await provider.DeleteDataItemAsync(products[1]);
        var service = new EverliveCloudDataService<Product> { Filter = p => p.Price > 5 };
        Console.WriteLine("After update and delete, items priced over 5: {0}", string.Join(", ", (await service.GetItemsAsync()).Cast<Product>().Select(p => p.Name + "=" + p.Price)));

        var day = DateTime.Today.AddDays(1);
        await provider.CreateDataItemAsync(new EverliveAppointment { Subject = "Dentist", StartDate = day.AddHours(9), EndDate = day.AddHours(10) });
        await provider.CreateDataItemAsync(new EverliveAppointment { Subject = "Lunch", StartDate = day.AddHours(12), EndDate = day.AddHours(13) });
        var source = new EverliveAppointmentSource();
        // The loop waits until AllAppointments holds both appointments just created before
        // querying; it polls every 20 ms.
        while (source.AllAppointments.Count < 2)
        {
            await Task.Delay(20);
        }

        ICloudAppointmentSource appointments = source;
        // Dentist starts at 9:00 and is excluded; Lunch starts at 12:00 and is listed.
        Console.WriteLine("Appointments after 11:00: {0}", string.Join(", ", appointments.GetAppointments(a => a.StartDate > day.AddHours(11)).Select(a => a.Subject)));

        // A new database file name on each run, so no local rows from an earlier run take part in
        // the sync.
        var context = new EverliveSynchronizationContextFactory().GetSynchronizationContext<TaskItem>(
            new EverliveSynchronizationSettings { LocalDatabaseName = Path.Combine(Path.GetTempPath(), "cloud-example-" + Guid.NewGuid().ToString("N") + ".db") });
        var local = new TaskItem { Title = "Buy milk" };
        await context.AddAsync(local);
        var progress = await context.SynchronizeAsync();
        // A non-empty Id after the first sync shows that the pushed item was given a server id.
        Console.WriteLine("Sync up: local item got server id {0}; stages {1}", local.Id != Guid.Empty, string.Join(",", progress.PerformedStages));
        // Created directly on the server with its own SynchronizationId, so the next sync pulls it
        // down. The view should then read "Buy milk, Call Anna".
        await provider.CreateDataItemAsync(new TaskItem { Title = "Call Anna", SynchronizationId = Guid.NewGuid() });
        await context.SynchronizeAsync();
        Console.WriteLine("Sync down: local database holds {0}", string.Join(", ", context.View.Select(t => t.Title).OrderBy(t => t)));
        Console.WriteLine("Log out: {0}", await provider.LogoutAsync());
    }

    private static async Task RunAzure(string serviceUri)
    {
        CloudProvider.Init(new AzureProviderSettings { ServiceUri = serviceUri, ApiKey = "example-key" });
        var provider = (ICloudProvider)CloudProvider.Current;
        Console.WriteLine("Azure provider initialised: log in through the service: {0}", await provider.LoginAsync(null, null));
        await provider.CreateDataItemAsync(new AzurePicture { PictureId = Guid.NewGuid() });
        var pictures = (await provider.GetItemsByTypeAsync(typeof(AzurePicture))).ToList();
        // pictures.Count is evaluated before DeleteDataItemAsync runs, so it counts the table
        // before the delete.
        Console.WriteLine("Azure table items: {0}; deleted: {1}", pictures.Count, await provider.DeleteDataItemAsync(pictures[0]));

        var context = new AzureSynchronizationContextFactory().GetSynchronizationContext<AzureTask>(
            new AzureSynchronizationSettings { LocalDatabaseName = Path.Combine(Path.GetTempPath(), "cloud-example-azure-" + Guid.NewGuid().ToString("N") + ".db") });
        await context.AddAsync(new AzureTask { Title = "Water plants" });
        await context.SynchronizeAsync();
        // NativeConnection is cast to MobileServiceClient so a row can be inserted straight into
        // the server table, bypassing the sync context; the next sync then has a server-side row
        // to pull.
        var table = ((MobileServiceClient)provider.NativeConnection).GetTable<AzureTask>();
        await table.InsertAsync(new AzureTask { Title = "Pay rent", SynchronizationId = Guid.NewGuid() });
        await context.SynchronizeAsync();
        Console.WriteLine("Azure sync: server table {0}; local {1}", string.Join(", ", (await table.ToListAsync()).Select(t => t.Title).OrderBy(t => t)), string.Join(", ", context.View.Select(t => t.Title).OrderBy(t => t)));
    }
}

public class ExampleUser : EverliveDataItem, ICloudUser
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string Email { get; set; }
}

public class ExampleSettings : EverliveDataItem, ICloudSettings
{
}

public class Product : EverliveDataItem
{
    public string Name { get; set; }
    public double Price { get; set; }
}

public class TaskItem : SynchronizableDataItem
{
    private string title;

    public string Title
    {
        get { return this.title; }
        // Raises the change notification after the field is stored, so listeners read the new
        // title.
        set { this.title = value; this.OnPropertyChanged(() => this.Title); }
    }
}

public class AzureTask : AzureSynchronizableCloudItem
{
    private string title;

    public string Title
    {
        get { return this.title; }
        set { this.title = value; this.OnPropertyChanged("Title"); }
    }
}
