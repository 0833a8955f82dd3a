/*
 * Covers the synchronization contexts that keep a local database in step with the server, for both
 * Everlive and Azure items. Items are added, updated and deleted through a context,
 * SynchronizeAsync runs, and then the item's synchronization state, the context's View and the
 * server copy are checked. Remote edits are simulated by changing an item through the provider or
 * the Azure table together with a new SynchronizationId. The collision tests change the same item
 * on both sides and check which value wins under each CollisionResolutionMode. Relations, filters,
 * reset, error propagation and SQL-keyword property names are covered as well.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Telerik.Windows.Cloud;
using Telerik.Windows.Cloud.Azure;
using Xunit;

namespace Tests.Cloud
{
    [Collection("CloudLibrary")]
    public class SynchronizationTests
    {
        [Fact]
        public async Task EverliveSyncUploadsDownloadsAndDeletes()
        {
            var provider = Backend.InitEverlive();
            // Each context gets its own new local database file, so local rows from earlier tests
            // cannot show up in View.
            var context = new EverliveSynchronizationContextFactory().GetSynchronizationContext<SyncNote>(
                new EverliveSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase(), ResolutionMode = CollisionResolutionMode.PreferServer });
            var note = new SyncNote { Title = "first" };
            // Before AddAsync the note is unknown to the context. Adding only schedules an upload,
            // and nothing reaches the server until SynchronizeAsync runs.
            Assert.Equal(SynchronizationState.Unknown, await context.GetSynchronizationStateAsync(note));
            await context.AddAsync(note);
            Assert.Equal(SynchronizationState.ScheduledForUpload, await context.GetSynchronizationStateAsync(note));

            var progress = await context.SynchronizeAsync();
            // The first sync creates the note on the server and assigns its Id, after which the
            // note is NotModified.
            Assert.Contains(SynchronizationStage.CreatingLocalItemsOnServer, progress.PerformedStages);
            Assert.Contains(SynchronizationAction.Update, progress.AffectedItems.Single().Actions);
            Assert.NotEqual(Guid.Empty, note.Id);
            Assert.Equal(SynchronizationState.NotModified, await context.GetSynchronizationStateAsync(note));
            var remote = await ServerCopy<SyncNote>(provider, note.Id);
            Assert.Equal("first", remote.Title);

            // Another device changes the note and adds one.
            remote.Title = "changed elsewhere";
            // Every simulated remote edit in these tests sets a new SynchronizationId together
            // with the data change.
            remote.SynchronizationId = Guid.NewGuid();
            await provider.UpdateDataItemAsync(remote);
            var other = new SyncNote { Title = "added elsewhere", SynchronizationId = Guid.NewGuid() };
            await provider.CreateDataItemAsync(other);
            await context.SynchronizeAsync();
            // After syncing, View holds both the remote edit and the remote addition. Ordering by
            // title makes the comparison independent of View's order.
            Assert.Equal(new[] { "added elsewhere", "changed elsewhere" }, context.View.Select(n => n.Title).OrderBy(t => t));

            note.Title = "edited here";
            await context.UpdateAsync(note);
            Assert.Equal(SynchronizationState.Modified, await context.GetSynchronizationStateAsync(note));
            await context.SynchronizeAsync();
            Assert.Equal("edited here", (await ServerCopy<SyncNote>(provider, note.Id)).Title);

            await context.DeleteAsync(note);
            // Deletion takes two steps: the item is first scheduled locally, then becomes Deleted
            // once synchronized, and then the server copy is gone.
            Assert.Equal(SynchronizationState.ScheduledForDeletion, await context.GetSynchronizationStateAsync(note));
            await context.SynchronizeAsync();
            Assert.Equal(SynchronizationState.Deleted, await context.GetSynchronizationStateAsync(note));
            Assert.Null(await ServerCopy<SyncNote>(provider, note.Id));
            // Deleting the other note directly on the server and syncing removes it from View too,
            // which leaves View empty.
            await provider.DeleteDataItemAsync(other);
            await context.SynchronizeAsync();
            Assert.Empty(context.View);

            // Related items are found through the [Relation] property of the related type.
            var folders = new EverliveSynchronizationContextFactory().GetSynchronizationContext<SyncFolder>(new EverliveSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase() });
            var folder = new SyncFolder { Name = "Inbox" };
            // The folder synchronizes itself without going through a context call here. Afterwards
            // it has an Id and is the one item in folders.View.
            await folder.SynchronizeAsync();
            Assert.NotEqual(Guid.Empty, folder.Id);
            var filed = new SyncNote { Title = "filed", FolderId = folder.Id };
            await context.AddAsync(filed);
            await context.AddAsync(new SyncNote { Title = "loose" });
            // The folder returns only the note whose FolderId equals its Id, not the loose note.
            // Asking a note for notes throws, because SyncNote has no relation to its own type.
            Assert.Equal(new[] { filed }, folder.GetRelatedItems<SyncNote>());
            var error = Assert.Throws<InvalidOperationException>(() => filed.GetRelatedItems<SyncNote>());
            Assert.StartsWith("No existing relation", error.Message);
            Assert.Single(folders.View);
        }

        [Fact]
        public async Task RelatedItemsLeaveOutItemsWhoseRelationIsUnset()
        {
            Backend.InitEverlive();
            var comments = new EverliveSynchronizationContextFactory().GetSynchronizationContext<SyncComment>(new EverliveSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase() });
            // The folder is never stored; an Id set by hand is enough for the lookup.
            var folder = new SyncFolder { Id = Guid.NewGuid() };
            var filed = new SyncComment { FolderId = folder.Id };
            await comments.AddAsync(filed);
            // This comment leaves FolderId null, so it must not be returned.
            await comments.AddAsync(new SyncComment());
            Assert.Equal(new[] { filed }, folder.GetRelatedItems<SyncComment>());
        }

        [Fact]
        public async Task ItemAndFullSyncResolveCollisionsByMode()
        {
            var provider = Backend.InitEverlive();
            var context = new EverliveSynchronizationContextFactory().GetSynchronizationContext<SyncTask>(
                new EverliveSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase(), ResolutionMode = CollisionResolutionMode.PreferServer });
            var a = new SyncTask { Title = "a" };
            var b = new SyncTask { Title = "b" };
            // Each task synchronizes on its own, which creates it on the server and adds it to
            // View.
            await a.SynchronizeAsync();
            await b.SynchronizeAsync();
            Assert.Equal(2, context.View.Count);

            // Each task is changed one way on the server and another way locally, so both are in
            // collision.
            foreach (var item in new[] { a, b })
            {
                var remote = await ServerCopy<SyncTask>(provider, item.Id);
                remote.Title = "server " + item.Title;
                remote.SynchronizationId = Guid.NewGuid();
                await provider.UpdateDataItemAsync(remote);
                item.Title = "local " + item.Title;
                await context.UpdateAsync(item);
            }

            // Under PreferServer the single-item sync takes the server title, both locally and on
            // the server.
            await a.SynchronizeAsync();
            Assert.Equal("server a", a.Title);
            Assert.Equal("server a", (await ServerCopy<SyncTask>(provider, a.Id)).Title);

            // The mode is read at sync time. Under PreferLocal, b's local title is pushed to the
            // server and b is left NotModified.
            context.ResolutionMode = CollisionResolutionMode.PreferLocal;
            await b.SynchronizeAsync();
            Assert.Equal("local b", (await ServerCopy<SyncTask>(provider, b.Id)).Title);
            Assert.Equal(SynchronizationState.NotModified, await context.GetSynchronizationStateAsync(b));

            // A full synchronization settles the same collision in its download stage, by the same modes.
            foreach (var mode in new[] { CollisionResolutionMode.PreferServer, CollisionResolutionMode.PreferLocal })
            {
                var remote = await ServerCopy<SyncTask>(provider, a.Id);
                remote.Title = "server " + mode;
                remote.SynchronizationId = Guid.NewGuid();
                await provider.UpdateDataItemAsync(remote);
                a.Title = "local " + mode;
                await context.UpdateAsync(a);
                context.ResolutionMode = mode;
                await context.SynchronizeAsync();
                // For example, in the PreferServer round both the server copy and a must end up
                // titled "server PreferServer".
                var winner = (mode == CollisionResolutionMode.PreferServer ? "server " : "local ") + mode;
                Assert.Equal(winner, (await ServerCopy<SyncTask>(provider, a.Id)).Title);
                Assert.Equal(winner, a.Title);
            }

            // A download copied into the view leaves an item nobody edited here unmodified, so PreferLocal keeps the newer server value.
            await RetitleOnServer(provider, b.Id, "7");
            await context.SynchronizeAsync();
            await RetitleOnServer(provider, b.Id, "9");
            // The mode is still PreferLocal from the loop's last round, so this single-item sync
            // is the case the comment above describes.
            await b.SynchronizeAsync();
            Assert.Equal("9", (await ServerCopy<SyncTask>(provider, b.Id)).Title);
            Assert.Equal("9", b.Title);
            context.ResolutionMode = CollisionResolutionMode.PreferServer;
        }

        [Fact]
        public async Task FilterAndResetDecideWhatIsDownloadedAndFailuresKeepTheirCause()
        {
            var provider = Backend.InitEverlive();
            var context = new EverliveSynchronizationContextFactory().GetSynchronizationContext<SyncTag>(new EverliveSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase() });
            await provider.CreateDataItemAsync(new SyncTag { Title = "hidden", SynchronizationId = Guid.NewGuid() });
            await provider.CreateDataItemAsync(new SyncTag { Title = "shown", SynchronizationId = Guid.NewGuid() });

            // The filter limits what is downloaded. With the Download flag alone, only the
            // synchronization and download stages run, and the hidden tag stays on the server
            // only.
            context.SynchronizationFilter = t => t.Title != "hidden";
            var progress = await context.SynchronizeAsync(SynchronizationOperationFlags.Download);
            // The stages are sorted before joining, so the check does not depend on the order in
            // which they were recorded.
            Assert.Equal("Synchronization,GettingNewAndUpdatedItemsFromServer", string.Join(",", progress.PerformedStages.OrderBy(s => s)));
            Assert.Equal(new[] { "shown" }, context.View.Select(t => t.Title));

            context.SynchronizationFilter = null;
            await context.SynchronizeAsync();
            // Clearing the filter alone does not fetch the tag that was skipped earlier; only
            // after ResetAsync does a sync download both tags.
            Assert.Single(context.View);
            await context.ResetAsync();
            await context.SynchronizeAsync();
            Assert.Equal(new[] { "hidden", "shown" }, context.View.Select(t => t.Title).OrderBy(t => t));

            context.SynchronizationFilter = t => t.Title.StartsWith("s");
            // The handler throws only for error-message events, so a failing sync also makes its
            // own error logging fail.
            EventHandler<SynchronizationEventArgs> failingLog = (s, e) =>
            {
                if (e.EventType == LogEventType.SynchronizationErrorMessage) throw new InvalidOperationException("log failed");
            };
            context.SynchronizationEvent += failingLog;
            var error = await Assert.ThrowsAsync<SynchronizationException>(() => context.SynchronizeAsync());
            context.SynchronizationEvent -= failingLog;
            context.SynchronizationFilter = null;
            // The exception carries a NotSupportedException as its cause, not the handler's
            // InvalidOperationException, and IsSynchronizing is cleared afterwards.
            Assert.IsType<NotSupportedException>(error.InnerException);
            Assert.False(context.IsSynchronizing);
        }

        [Fact]
        public async Task AzureSyncUploadsDownloadsAndDeletes()
        {
            var provider = Backend.InitAzure();
            // The native client's table is used to change and inspect server rows directly,
            // without going through the context.
            var table = ((MobileServiceClient)provider.NativeConnection).GetTable<AzureNote>();
            var context = new AzureSynchronizationContextFactory().GetSynchronizationContext<AzureNote>(
                new AzureSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase(), ResolutionMode = CollisionResolutionMode.PreferServer });
            var note = new AzureNote { Text = "hello" };
            await context.AddAsync(note);
            var progress = await context.SynchronizeAsync();
            // For Azure the sync reports the action CreatedOnServer, where the Everlive test saw
            // Update.
            Assert.Contains(SynchronizationAction.CreatedOnServer, progress.AffectedItems.Single().Actions);
            Assert.NotEqual(Guid.Empty, note.GetId());

            var remote = (await table.ToListAsync()).Single();
            Assert.Equal("hello", remote.Text);
            remote.Text = "changed elsewhere";
            remote.SynchronizationId = Guid.NewGuid();
            await table.UpdateAsync(remote);
            await table.InsertAsync(new AzureNote { Text = "added elsewhere", SynchronizationId = Guid.NewGuid() });
            await context.SynchronizeAsync();
            Assert.Equal(new[] { "added elsewhere", "changed elsewhere" }, context.View.Select(n => n.Text).OrderBy(t => t));

            note.Text = "edited here";
            await context.UpdateAsync(note);
            await context.SynchronizeAsync();
            Assert.Equal("edited here", (await table.LookupAsync(note.GetId())).Text);

            // A download takes the server's modification time, so a later edit synced on its own is no collision.
            remote = await table.LookupAsync(note.GetId());
            remote.Text = "15";
            remote.SynchronizationId = Guid.NewGuid();
            await table.UpdateAsync(remote);
            await context.SynchronizeAsync();
            Assert.Equal("15", note.Text);
            note.Text = "16";
            await note.SynchronizeAsync();
            Assert.Equal("16", (await table.LookupAsync(note.GetId())).Text);

            await context.DeleteAsync(note);
            await context.SynchronizeAsync();
            // Deleting the note locally and syncing removes it from the server table and from
            // View, leaving only the note added elsewhere.
            Assert.Equal(new[] { "added elsewhere" }, (await table.ToListAsync()).Select(n => n.Text));
            Assert.Equal(new[] { "added elsewhere" }, context.View.Select(n => n.Text));
        }

        [Fact]
        public void AzureItemWithoutAContextIsNotSynchronizing()
        {
            // An Azure item that belongs to no context reports false instead of throwing.
            Assert.False(new AzureNote().IsSynchronizing);
        }

        [Fact]
        public async Task PropertiesNamedLikeSqlKeywordsAreStoredLocally()
        {
            Backend.InitEverlive();
            var context = new EverliveSynchronizationContextFactory().GetSynchronizationContext<SyncTrip>(new EverliveSynchronizationSettings { LocalDatabaseName = Backend.NewDatabase() });
            await context.AddAsync(new SyncTrip { From = "Oslo", To = "Rome", Order = 2 });
            // LocalDatabase exposes the stored rows; reading one back shows that From, To and
            // Order survived local storage.
            var stored = context.LocalDatabase.Single();
            Assert.Equal(new object[] { "Oslo", "Rome", 2 }, new object[] { stored.From, stored.To, stored.Order });
        }

        private static async Task RetitleOnServer(ICloudProvider provider, Guid id, string title)
        {
            // Each server-side edit sets the new title together with a fresh SynchronizationId.
            var remote = await ServerCopy<SyncTask>(provider, id);
            remote.Title = title;
            remote.SynchronizationId = Guid.NewGuid();
            await provider.UpdateDataItemAsync(remote);
        }

        private static async Task<T> ServerCopy<T>(ICloudProvider provider, Guid id) where T : ICloudDataItem
        {
            // Fetches every item of the type and picks the one with the given id. SingleOrDefault
            // gives null once the item is deleted, which the deletion checks rely on, and throws
            // if two items share the id.
            return (await provider.GetItemsByTypeAsync(typeof(T))).OfType<T>().SingleOrDefault(i => i.GetId() == id);
        }
    }
}
