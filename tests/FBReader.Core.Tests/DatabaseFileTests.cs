/*
 * Covers saving and loading the whole DatabaseContainer, per-holder post files, database backups,
 * export of holder lists, archiving and the automatic backup rules in DatabaseOperations. Each
 * test runs inside WithSettings, which gives it its own WorkFolder and a fresh AppSettings in the
 * static CoreShared.ApplicationSettings. Relative file names such as Database.dat are expected to
 * land inside that folder, since several assertions look them up under folder.Path. Dialog prompts
 * go through the Dialogs test helper, and the tests compare the messages it returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Aggregator.Data;
using FBReader.Core.Insights;
using FBReader.Util;
using Xunit;

namespace FBReader.Core.Tests
{
    public class DatabaseFileTests
    {
        /// <summary>
        /// CoreShared.ApplicationSettings is static and shared by every test. It is reset to null
        /// in finally, even when an assertion fails, before the work folder is disposed.
        /// </summary>
        private static void WithSettings(Action<WorkFolder> action)
        {
            using (var folder = new WorkFolder())
            {
                CoreShared.ApplicationSettings = new AppSettings();
                try { action(folder); }
                finally { CoreShared.ApplicationSettings = null; }
            }
        }

        [Fact]
        public void TheDatabaseIsSavedAndLoadedWithItsHolderFiles()
        {
            WithSettings(folder =>
            {
                var container = CountsTests.Everything();
                container.pagesContainer.AddPage(new PageInsights("Alice Page", "123"));
                container.FBAutenticationData.AccessToken = "token";
                foreach (var post in container.Holder("200").Posts.AllPosts) post.Read = true;
                var saved = new System.Collections.Generic.List<string>();

                // The callback receives one message per holder file written. A first save writes
                // all three holders, reported as Alice Page, Bob User, Me Myself.
                container.SerializeToBinaryFile("Database.dat", "RSS.dat", saved.Add);
                var loaded = DatabaseContainer.DeSerializeBinaryFile("Database.dat", "RSS.dat");

                Assert.Equal(new[] { "Alice Page has been saved to disk", "Bob User has been saved to disk", "Me Myself has been saved to disk" }, saved);
                // Holder posts go to primary/<ID>.stk and page insights to their own file. Saving
                // clears the change flags of both the holder and its posts.
                Assert.True(File.Exists(Path.Combine("primary", "100.stk")) && File.Exists("PagesInsightsData.dat"));
                Assert.False(container.Holder("100").IsChanged || container.Holder("100").Posts.PostsChanged);
                Assert.Equal("token", loaded.FBAutenticationData.AccessToken);
                Assert.Equal(8, loaded.Holder("100").Posts.NewsAndWallFeeds.Count);
                Assert.True(loaded.Holder("100").IsLoaded);
                // Holder 200, whose posts were all marked read before saving, comes back unloaded
                // with no posts in memory. Holder 100 comes back loaded with its eight news and
                // wall posts.
                Assert.False(loaded.Holder("200").IsLoaded);
                Assert.Empty(loaded.Holder("200").Posts.AllPosts);
                Assert.Equal(2, loaded.GetFeedsPostsFromCache(false).Count);
                Assert.Equal(2, loaded.GetNotificationsFromCache(false).Count);
                Assert.Equal("123", loaded.pagesContainer.Pages.Single().PageID);
                Assert.Equal(3, loaded.GetInboxCount(false));
                // Nothing has changed since loading, so a second save writes no holder file and
                // reports nothing.
                var savedAgain = new System.Collections.Generic.List<string>();
                loaded.SerializeToBinaryFile("Database.dat", "RSS.dat", savedAgain.Add);
                Assert.Empty(savedAgain);
                loaded.AddHolder(new FacebookStakeholder("300", "Carol", null, true, true));
            });
        }

        [Fact]
        public void AHolderNeverLoadedIsMergedWithItsCopyOnDisk()
        {
            WithSettings(folder =>
            {
                // The first save writes holder 100's two news posts, 100_1 and 100_2, to the file
                // that the second save merges with.
                var container = Graph.NewsFeed();
                var alice = container.Holder("100");
                string file = Path.Combine("primary", "100.stk");
                bool hasErrors;
                DatabaseContainer.SaveHolderPosts(alice, file, file, out hasErrors, new PostIDContentComparer(), null);

                var fresh = Graph.NewsFeed();
                var freshAlice = fresh.Holder("100");
                Graph.Read(fresh, "100/photos", freshAlice, PostType.Photo);
                // In the fresh container, 100_1 gets comments and is marked read, and 100_2 is
                // removed from memory only.
                var again = freshAlice.Posts.NewsFeeds.TotalPosts[0];
                fresh.ProcessComments(Graph.Data("100_1/comments"), again);
                again.Read = true;
                freshAlice.Posts.NewsFeeds.TotalPosts.RemoveAt(1);
                DatabaseContainer.SaveHolderPosts(freshAlice, file, file, out hasErrors, new PostIDContentComparer(), null);

                var onDisk = Utils.DeSerializeBinaryFile<FBPostsContainer>(file);
                Assert.False(hasErrors);
                // The merge keeps 100_2 from disk even though it was removed in memory, and it
                // adds the new photo 500. Post 100_1 is taken from memory, with Read set and its
                // two comments.
                Assert.Equal(new[] { "100_1", "100_2", "500" }, onDisk.AllPosts.Select(p => p.ID));
                Assert.True(onDisk.NewsFeeds.TotalPosts[0].Read);
                Assert.Equal(2, onDisk.NewsFeeds.TotalPosts[0].CommentsCount);
            });
        }

        [Fact]
        public void BackupDBCopiesTheOldDatabaseUnderAFreeName()
        {
            WithSettings(folder =>
            {
                var container = new DatabaseContainer();
                // With no Db.dat present, BackupDB copies nothing.
                container.BackupDB();
                Assert.Empty(Directory.GetFiles(folder.Path));

                File.WriteAllText("Db.dat", "old database");
                container.BackupDB();
                // The second call finds the first backup name taken and writes under another name
                // with the same prefix, so two matching files exist.
                container.BackupDB();

                Assert.Equal("old database", File.ReadAllText("db backup pre 0.1.2.3.0.Dat"));
                Assert.Equal(3, Directory.GetFiles(folder.Path, "db backup pre 0.1.2.3.0*").Length + 1);
            });
        }

        [Fact]
        public void ExportWritesTheChosenHoldersThroughTheSaveDialog()
        {
            WithSettings(folder =>
            {
                var container = Graph.NewsFeed();
                var holders = container.GetAllHolders();
                // Dialogs.SaveAs supplies this path as the chosen file and returns the messages
                // shown while the export runs.
                string file = Path.Combine(folder.Path, "holders.lst");

                // The last argument decides whether exported holders lose their posts. It is false
                // here, so the three posts of holders 100 and 200 stay.
                var shown = Dialogs.SaveAs(file, () => DatabaseOperations.Export(container, new AppSettings(), holders, false));
                Assert.Equal(new[] { "List was saved" }, shown);
                Assert.Equal(new[] { "100", "200" }, Utils.DeSerializeBinaryFile<System.Collections.Generic.List<FacebookStakeholder>>(file).Select(h => h.ID));
                Assert.Equal(3, holders.Sum(h => h.Posts.TotalAllPostsCount));

                // A plain file named blocked stands where a folder is needed, so the write fails.
                // The success message is not shown, and the posts stay even though clearing was
                // asked for.
                File.WriteAllText("blocked", "a file where a folder is wanted");
                shown = Dialogs.SaveAs(Path.Combine(folder.Path, "blocked", "holders.lst"), () => DatabaseOperations.Export(container, new AppSettings(), holders, true));
                Assert.DoesNotContain("List was saved", shown);
                Assert.Equal(3, holders.Sum(h => h.Posts.TotalAllPostsCount));

                // All posts are removed only after a write that succeeds with clearing asked for.
                Dialogs.SaveAs(file + "2", () => DatabaseOperations.Export(container, new AppSettings(), holders, true));
                Assert.Equal(0, holders.Sum(h => h.Posts.TotalAllPostsCount));
            });
        }

        [Fact]
        public void ArchiveBacksUpAndTrimsUpToTheCutOff()
        {
            WithSettings(folder =>
            {
                var container = Graph.NewsFeed();
                var alice = container.Holder("100");
                Graph.Read(container, "100/feed", alice, PostType.WallFeed);
                bool finished = false;
                // A file named Backups stands where the backup folder must go. The first Archive
                // therefore cannot write its backup and must leave all eight posts in place.
                File.WriteAllText("Backups", "a file where a folder is wanted");
                Dialogs.Answer(() => DatabaseOperations.Archive(new[] { alice }.ToList(), new DateTime(2012, 5, 12, 10, 0, 0), true, null, null));
                Assert.Equal(8, alice.Posts.AllPosts.Count());
                File.Delete("Backups");

                // Once the folder can be made, Archive backs up all eight posts and keeps only
                // 100_13 to 100_15 in memory. It then calls the finished callback.
                DatabaseOperations.Archive(new[] { alice }.ToList(), new DateTime(2012, 5, 12, 10, 0, 0), true, null, () => finished = true);

                Assert.True(finished);
                Assert.Equal(new[] { "100_13", "100_14", "100_15" }, alice.Posts.AllPosts.Select(p => p.ID));
                string backup = Directory.GetFiles(Path.Combine(folder.Path, "Backups"), "100-*.stk").Single();
                Assert.Equal(8, Utils.DeSerializeBinaryFile<FBPostsContainer>(backup).AllPosts.Count());
            });
        }

        [Fact]
        public void BackupIsNeededByDaysFileSizeOrPostCount()
        {
            WithSettings(folder =>
            {
                var container = Graph.NewsFeed();
                var settings = new AppSettings();
                // The rules build on one another: BackupDays stays on while the size and count
                // rules are switched on and off in turn.
                settings.DbSettings.BackupDays = true;
                // No Database.dat exists yet, so no backup is needed, whatever the rules.
                Assert.False(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));

                File.WriteAllText("Database.dat", "database");
                // With the file present and LastBackup still at its default, the days rule asks
                // for a backup. Setting LastBackup to now turns that off.
                Assert.True(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));
                settings.DbSettings.LastBackup = DateTime.Now;
                Assert.False(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));

                settings.DbSettings.BackupFileSize = true;
                settings.DbSettings.BackupFileSizeValue = 1;
                // The file holds the 8 bytes of "database". A size threshold of 1 does not trigger
                // a backup; a threshold of 0 does.
                Assert.False(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));
                settings.DbSettings.BackupFileSizeValue = 0;
                Assert.True(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));

                settings.DbSettings.BackupFileSize = false;
                settings.DbSettings.BackupPostCount = true;
                // The NewsFeed graph holds three posts, so a post-count limit of 4 is not reached
                // and a limit of 3 is. An equal count is enough to trigger a backup.
                settings.DbSettings.BackupPostCountValue = 4;
                Assert.False(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));
                settings.DbSettings.BackupPostCountValue = 3;
                Assert.True(DatabaseOperations.CheckIfBackupIsNeeded(container, settings));
            });
        }

        [Fact]
        public void AutomaticBackupLeavesTheLiveContainerInPlace()
        {
            WithSettings(folder =>
            {
                var container = CountsTests.Everything();
                container.FBAutenticationData.AccessToken = "token";
                container.pagesContainer.AddPage(new PageInsights("Alice Page", "123"));
                var settings = new AppSettings();
                // DeletePostsAfterBackup makes the backup empty the live holders' posts. The
                // assertions below check that the rest of the live state stays.
                settings.DbSettings.DeletePostsAfterBackup = true;
                bool done = false;

                // done takes DOAutomaticBackup's result, while Dialogs.Answer collects the
                // messages it shows.
                var shown = Dialogs.Answer(() => done = DatabaseOperations.DOAutomaticBackup(container, settings));

                Assert.True(done);
                Assert.Equal(new[] { "Database saved" }, shown);
                Assert.True(settings.DbSettings.LastBackup > DateTime.Now.AddMinutes(-1));
                Assert.Equal("token", container.FBAutenticationData.AccessToken);
                Assert.Equal(1, container.FeedsContainer.FeedsCount);
                Assert.Single(container.pagesContainer.Pages);
                Assert.Equal(Graph.Rss("notifications.xml"), container.Notifications.RSSUrl);
                Assert.Empty(container.GetAllHolders().SelectMany(h => h.Posts.AllPosts));
                // The backup written under backups holds all three holders, but no authentication
                // data and an empty notification URL.
                var backup = Utils.DeSerializeBinaryFile<DatabaseContainer>(Directory.GetFiles(Path.Combine(folder.Path, "backups")).Single());
                Assert.Null(backup.FBAutenticationData);
                Assert.Equal(string.Empty, backup.Notifications.RSSUrl);
                Assert.Equal(3, backup.GetAllHolders().Count);
            });
        }
    }
}
