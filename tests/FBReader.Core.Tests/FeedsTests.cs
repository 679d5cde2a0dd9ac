/*
 * Tests RSS-based reading in DatabaseContainer and RSSFeed for the Facebook notification feed,
 * page notification feeds and ordinary RSS feeds. Items are fetched from Graph.Rss paths or a file
 * URI, kept in a per-feed cache, and queried with flags that leave out read or ignored items. The
 * tests also cover how a dialog reports a failed read, and how an item's read, follow-up and
 * ignore state survives a re-read.
 */
using System.IO;
using System.Linq;
using System.Text;
using Aggregator.Core;
using Aggregator.Data;
using Xunit;

namespace FBReader.Core.Tests
{
    public class FeedsTests
    {
        [Fact]
        public void NotificationFeedsAreReadAndCached()
        {
            var container = new DatabaseContainer();
            // The later SetNotificationLink replaces the earlier link to a missing feed, so only
            // the working feed is read.
            container.SetNotificationLink(Graph.Rss("missing.xml"), true);
            container.SetNotificationLink(Graph.Rss("notifications.xml"), true);
            container.AddNewPageNotificationLink("Alice Page", Graph.Rss("news.xml"), false);

            var notifications = container.GetNotifications(true, false);
            var pages = container.GetPagesNotifications(false, false);

            Assert.Equal(new[] { "Bob commented on your status", "Carol likes your photo" }, notifications.Select(n => n.Title));
            Assert.Equal("My Facebook Notifications", notifications[0].FeedName);
            Assert.Equal("Bob commented & liked", notifications[0].PlainTextPostContent);
            Assert.Equal(new System.DateTime(2012, 5, 4, 10, 0, 0), notifications[0].Date);
            Assert.Equal("Alice Page", pages[0].FeedName);
            notifications[0].Read = true;
            // Passing true makes the cache query leave out the notification just marked read.
            Assert.Single(container.GetNotificationsFromCache(true));
            Assert.Equal(2, container.GetPagesNotificationsFromCache(true).Count);

            // Deleting the page link also drops the items cached for it.
            container.DeletePageNotificationLink(container.PagesNotifications[0]);
            Assert.Empty(container.GetPagesNotifications(false, false));
        }

        [Fact]
        public void WithoutANotificationFeedAMessageIsShown()
        {
            var container = new DatabaseContainer();
            System.Collections.Generic.List<IRSSPost> result = new System.Collections.Generic.List<IRSSPost>();

            // Without a notification link, GetNotifications returns null and shows a message.
            // Passing true as the second argument suppresses that message.
            var shown = Dialogs.Answer(() => result = container.GetNotifications(false, false));

            Assert.Null(result);
            Assert.Equal(new[] { "Unable to refresh Notifications" }, shown);
            Assert.Empty(Dialogs.Answer(() => container.GetNotifications(false, true)));
            Assert.Empty(container.GetNotificationsFromCache(false));
        }

        [Fact]
        public void RssFeedsAreReadKeptAndDeleted()
        {
            var container = new DatabaseContainer();
            var feed = new RSSFeed(Graph.Rss("news.xml"), false, false, Encoding.UTF8, "News", 0);
            container.AddNewFeed(feed);

            var posts = container.GetFeedsPosts(false, false);
            posts[0].FollowUp = true;
            container.SetNotificationLink(Graph.Rss("notifications.xml"), false);
            container.GetNotifications(false, false)[1].FollowUp = true;

            Assert.Equal(new[] { "Weather today", "Markets" }, posts.Select(p => p.Title));
            Assert.Equal("Sunny all day", posts[0].PlainTextPostContent);
            Assert.Equal(2, container.GetFeedsPostsFromCache(true).Count);
            // GetAllRSSFollowUpPosts gathers follow-ups from RSS feeds and notifications together,
            // with feed posts first.
            Assert.Equal(new[] { "Weather today", "Carol likes your photo" }, container.GetAllRSSFollowUpPosts().Select(p => p.Title));

            container.Deletefeed(feed);
            Assert.Empty(container.GetFeedsPostsFromCache(false));
        }

        [Fact]
        public void ARereadFeedKeepsItsItemsState()
        {
            using (var folder = new WorkFolder())
            {
                // The feed is copied into the work folder so the test can edit it between reads.
                File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "rss", "news.xml"), "news.xml");
                var feed = new RSSFeed(new System.Uri(Path.Combine(folder.Path, "news.xml")).AbsoluteUri, false, false, Encoding.UTF8, "News", 0);
                var first = feed.GetAllItemsFromWeb(false, false).ToList();
                first[0].Read = true;
                first[0].FollowUp = true;
                first[1].IgnoreThisPost = true;

                // Markets is replaced by Sports, so the second read sees one item that has left
                // the feed and one that is new.
                File.WriteAllText("news.xml", File.ReadAllText("news.xml").Replace("<title>Markets</title><link>http://news.example/markets</link>",
                    "<title>Sports</title><link>http://news.example/sports</link>"));
                var second = feed.GetAllItemsFromWeb(false, false, true).ToList();

                // The re-read keeps Markets from history, carries over the read and follow-up
                // state of Weather today, and adds Sports. The cache query leaves out the ignored
                // Markets, which leaves one unread item out of two.
                Assert.Equal(new[] { "Weather today", "Markets", "Sports" }, second.Select(p => p.Title));
                Assert.True(second[0].Read && second[0].FollowUp);
                Assert.Equal(new[] { "Weather today", "Sports" }, feed.GetAllItemsFromCache(false).Select(p => p.Title));
                Assert.Equal(1, feed.UnreadItemsCount);
                Assert.Equal(2, feed.TotalItemsCount);

                // With DontKeepHistory set, the dropped Markets item is no longer returned.
                feed.DontKeepHistory = true;
                Assert.Equal(new[] { "Weather today", "Sports" }, feed.GetAllItemsFromWeb(false, false, true).Select(p => p.Title));
            }
        }

        [Fact]
        public void AFeedThatCannotBeReadIsReportedAndKeepsItsCache()
        {
            var feed = new RSSFeed(Graph.Rss("news.xml"), false, false, Encoding.UTF8, "News", 0);
            feed.GetAllItemsFromWeb(false, false);
            feed.RSSUrl = Graph.Rss("missing.xml");

            // When the URL cannot be read, the two cached items are returned and a dialog naming
            // the feed, News, is shown. Passing true as the second argument hides that dialog.
            var shown = Dialogs.Answer(() => Assert.Equal(2, feed.GetAllItemsFromWeb(false, false).Count()));

            Assert.Equal(new[] { "News" }, shown);
            Assert.Empty(Dialogs.Answer(() => feed.GetAllItemsFromWeb(false, true)));
        }
    }
}
