/*
 * Exercises the count, top-list and mark-as-read queries of DatabaseContainer across Facebook
 * posts, inbox messages, the notification feed and RSS feed posts. Everything builds one fixture
 * from the Graph test data, and DatabaseFileTests reuses it too. Each test calls Everything again
 * for its own container, so flags set in one test cannot leak into another. The tests change read,
 * hidden, shown or ignored state and then check which items each query still returns.
 */
using System.Collections.Generic;
using System.Linq;
using Aggregator.Data;
using System.Text;
using Xunit;

namespace FBReader.Core.Tests
{
    public class CountsTests
    {
        /// <summary>
        /// News feed and Alice's wall, the inbox, the notification feed and one RSS feed, all read.
        /// </summary>
        public static DatabaseContainer Everything()
        {
            // The Graph.NewsFeed base holds three posts for holders 100 and 200, as the export
            // test counts. The wall, photo, inbox, notification and RSS reads below add to it in
            // place.
            var container = Graph.NewsFeed();
            Graph.Read(container, "100/feed", container.Holder("100"), PostType.WallFeed);
            Graph.Read(container, "100/photos", container.Holder("100"), PostType.Photo);
            container.ProcessInboxPosts(Graph.Data("me/inbox"));
            // The notification link has to be set before GetNotifications. Without it there is no
            // feed to read and a message is shown, as FeedsTests checks.
            container.SetNotificationLink(Graph.Rss("notifications.xml"), false);
            container.GetNotifications(false, false);
            container.AddNewFeed(new RSSFeed(Graph.Rss("news.xml"), false, false, Encoding.UTF8, "News", 0));
            container.GetFeedsPosts(false, false);
            return container;
        }

        [Fact]
        public void CountsAndTopListsOfEveryKind()
        {
            var container = Everything();
            var holders = container.GetAllHolders();

            Assert.Equal(9, container.GetPostsCount(holders, PostType.NewsFeed, true, false));
            Assert.Equal(1, container.GetPostsCount(holders, PostType.Photo, true, false));
            Assert.Equal(10, container.GetPostsCount(holders, PostType.All, false, false));
            Assert.Equal(0, container.GetPostsCount(holders, PostType.All, false, true));
            Assert.Equal(10, container.GetPostsCountForSystemNotification(holders, PostType.All, true, false));
            var top = container.GetTopFacebookPosts(holders, PostType.All, true, false, 2).ToList();
            // The top list is capped at the last argument, 2, and its order is fixed: photo 500
            // comes before wall post 100_15. The system-notification variant must return the same
            // IDs in the same order.
            Assert.Equal(new[] { "500", "100_15" }, top.Select(p => p.ID));
            Assert.Equal(top.Select(p => p.ID), container.GetTopFacebookPostsForSystemNotification(holders, PostType.All, true, false, 2).Select(p => p.ID));
            // Inbox counts and lists come from the three messages that the fixture reads from
            // me/inbox.
            Assert.Equal(3, container.GetInboxCount(false));
            Assert.Equal(3, container.GetInboxCountForSystemNotification(true));
            Assert.Equal("How are you?", container.GetTopInboxMessagesComments(true, 1).Single().Message);
            Assert.Equal(3, container.GetTopInboxMessagesCommentsForSystemNotification(true).Count());
            Assert.Equal(2, container.GetNotificationCount(true));
            Assert.Equal(2, container.GetNotificationCountForSystemNotification(true));
            Assert.Equal("Carol likes your photo", container.GetTopNotifications(true, 1).Single().Title);
            Assert.Equal(2, container.GetTopNotificationsForSystemNotification(true).Count());
            // With a limit of 1, GetTopRSSFeedsPosts yields only Markets, while the feed count is
            // 2.
            Assert.Equal(new[] { "Markets" }, container.GetTopRSSFeedsPosts(true, 1).Select(p => p.Title));
            Assert.Equal(2, container.GetRSSFeedsPostCount(true));
        }

        [Fact]
        public void HiddenReadShownAndIgnoredPostsAreLeftOut()
        {
            var container = Everything();
            var holders = container.GetAllHolders();
            // wall is the live list of holder 100's wall posts, so flags set on its items change
            // what the queries below see.
            var wall = container.Holder("100").Posts.WallFeeds.TotalPosts;
            wall[0].IsHidden = true;
            wall[1].Read = true;
            wall[2].DisplayedInSystemNotification = true;
            // The filter text matches the flash toy wall post, which the ignore rule should then
            // leave out.
            container.AddNewIgnoreFilter("flash toy");

            // Only the first flag differs between these two counts, and the result moves from 7 to
            // 8: a one-post gap that matches the single post marked read.
            Assert.Equal(7, container.GetPostsCount(holders, PostType.WallFeed, true, false));
            Assert.Equal(8, container.GetPostsCount(holders, PostType.WallFeed, false, false));
            Assert.Equal(5, container.GetPostsCountForSystemNotification(holders, PostType.WallFeed, true, false));
            Assert.Equal(5, container.GetTopFacebookPosts(holders, PostType.NewsFeed, true, false).Count());
            Assert.DoesNotContain(container.GetTopFacebookPosts(holders, PostType.All, false, false), p => p.ID == "100_13" || p.ID == "100_12");

            // Of the two cached notifications, the first is now marked as shown and the second as
            // read. The plain count drops to 1 and the system-notification count to 0. Passing
            // false brings back the read one, Carol's, but not the one already shown.
            container.GetNotificationsFromCache(false)[0].DisplayedInSystemNotification = true;
            container.GetNotificationsFromCache(false)[1].Read = true;
            Assert.Equal(1, container.GetNotificationCount(true));
            Assert.Equal(0, container.GetNotificationCountForSystemNotification(true));
            Assert.Empty(container.GetTopNotificationsForSystemNotification(true));
            Assert.Equal("Carol likes your photo", container.GetTopNotificationsForSystemNotification(false).Single().Title);

            // Disabling the only RSS feed removes all its posts from both the count and the top
            // list, even with the flag false.
            container.FeedsContainer.GetFeeds()[0].Disabled = true;
            Assert.Equal(0, container.GetRSSFeedsPostCount(false));
            Assert.Empty(container.GetTopRSSFeedsPosts(false));
        }

        [Fact]
        public void MarkingAsReadReachesEachKind()
        {
            var container = Everything();
            var holders = container.GetAllHolders();

            // Marking only photos as read leaves the nine NewsFeed posts unread.
            container.MarkFacebookPostsAsRead(PostType.Photo);
            Assert.Equal(0, container.GetPostsCount(holders, PostType.Photo, true, false));
            Assert.Equal(9, container.GetPostsCount(holders, PostType.NewsFeed, true, false));

            container.MarkRSSFeedPostsAsRead();
            Assert.Equal(0, container.GetRSSFeedsPostCount(true));
            // Notifications are counted apart from RSS feed posts, so they stay at 2 after the RSS
            // posts are marked read.
            Assert.Equal(2, container.GetNotificationCount(true));

            // MarkAllItemsAsRead reaches Facebook posts, inbox messages and notifications alike.
            container.MarkAllItemsAsRead();
            Assert.Equal(0, container.GetPostsCount(holders, PostType.All, true, false));
            Assert.Equal(0, container.GetInboxCount(false));
            Assert.Equal(0, container.GetNotificationCount(true));

            // Comment is not a type that MarkFacebookPostsAsRead accepts, so it throws
            // ArgumentOutOfRangeException rather than doing nothing.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => container.MarkFacebookPostsAsRead(PostType.Comment));
        }
    }
}
