/*
 * Tests DBandSettingsInitialization, which stamps the container with the given version and
 * prepares settings and data. On a first start, with the favourites flag not yet set, it fills
 * missing notify fields, sets favourites' refresh flags, names the notifications feed and marks
 * inbox messages as already shown. A later start from an older version stamps the new version
 * without turning on a favourite's photo refresh.
 */
using System.Linq;
using Xunit;

namespace FBReader.Core.Tests
{
    public class StartupTests
    {
        [Fact]
        public void FirstStartStampsTheVersionAndReadiesSettingsAndDatabase()
        {
            var container = Graph.NewsFeed();
            container.ProcessInboxPosts(Graph.Data("me/inbox"));
            container.SetNotificationLink(Graph.Rss("notifications.xml"), false);
            var alice = container.Holder("100");
            alice.IsFavorite = true;
            // Null NotifyFields and an unset favourites flag are the state the first-start path
            // fills in.
            var settings = new AppSettings { IsFavoritesBoolInitialized = false, NotifyFields = null };
            settings.AppFaceBookSettings.FavoriteRefreshPhotos = false;

            DatabaseOperations.DBandSettingsInitialization(container, settings, "1.0");

            Assert.Equal("1.0", container.DBVersion);
            Assert.NotNull(settings.NotifyFields);
            Assert.True(settings.IsFavoritesBoolInitialized);
            // Refresh flags go to the favourite alice alone; 200, not marked favourite, keeps
            // RefreshPhotos false.
            Assert.True(alice.RefreshPhotos && alice.RefreshWallFeed && alice.RefreshNotes);
            Assert.False(container.Holder("200").RefreshPhotos);
            Assert.Equal("My Notifications", container.Notifications.RSSName);
            Assert.True(container.Notifications.DontKeepHistory);
            Assert.True(settings.IsInboxSetforOneDisplay);
            // Every inbox message counts as already shown, so none is raised as a new system
            // notification.
            Assert.All(container.GetInboxItems(false).SelectMany(m => m.Conversation), c => Assert.True(c.DisplayedInSystemNotification));
        }

        [Fact]
        public void ALaterStartKeepsTheFavouritesChoices()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            alice.IsFavorite = true;
            container.DBVersion = "0.9";

            DatabaseOperations.DBandSettingsInitialization(container, new AppSettings(), "1.0");

            Assert.Equal("1.0", container.DBVersion);
            Assert.False(alice.RefreshPhotos);
        }
    }
}
