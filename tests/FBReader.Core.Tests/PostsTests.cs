/*
 * Checks how ProcessPostsFromUser, called through Graph.Read or directly, stores each kind of post
 * in a holder's lists. Duplicates are refused by id unless content comparison is on, and posts not
 * newer than NewestNewsFeedPost are skipped unless forced. A reread copy takes over comments and
 * monitoring from the old one, and post types with no list of their own are refused. Each test
 * starts from Graph.NewsFeed, which leaves three news feed posts split between holders 100 and
 * 200, except the watermark test, which starts empty.
 */
using System;
using System.Linq;
using Facebook;
using FBReader.Core.Facebook;
using Xunit;

namespace FBReader.Core.Tests
{
    public class PostsTests
    {
        [Fact]
        public void EachKindIsFiledUnderTheHolder()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");

            // The wall feed read returns six posts; each later read adds one photo, like, status
            // or note.
            Assert.Equal(6, Graph.Read(container, "100/feed", alice, PostType.WallFeed).Count);
            Graph.Read(container, "100/photos", alice, PostType.Photo);
            Graph.Read(container, "100/likes", alice, PostType.Like);
            Graph.Read(container, "100/statuses", alice, PostType.Status);
            Graph.Read(container, "100/notes", alice, PostType.Note);

            Assert.IsType<WallFeedPost>(alice.Posts.WallFeeds.TotalPosts[0]);
            Assert.IsType<PhotoPost>(alice.Posts.Photos.TotalPosts.Single());
            Assert.IsType<LikePost>(alice.Posts.Likes.TotalPosts.Single());
            Assert.IsType<StatusPost>(alice.Posts.Statuses.TotalPosts.Single());
            Assert.Equal("A note", alice.Posts.Notes.TotalPosts.Single().Title);
            // NewsAndWallFeeds joins Alice's two news feed posts with her six wall posts, and the
            // total of 12 adds the photo, like, status and note.
            Assert.Equal(8, alice.Posts.NewsAndWallFeeds.Count);
            Assert.Equal(12, alice.Posts.TotalAllPostsCount);
            Assert.True(alice.Posts.PostsChanged);
            // Reading with a given holder creates no new holders.
            Assert.Equal(new[] { "100", "200" }, container.GetAllHolders().Select(h => h.ID));
        }

        [Fact]
        public void DuplicatesAreRefusedByIdUnlessContentCounts()
        {
            var container = Graph.NewsFeed();
            bool newItems;
            // The same answer read again stores nothing and reports no new items.
            var again = container.ProcessPostsFromUser(Graph.Data("me/home"), null, PostType.NewsFeed, SourceType.FromNewsFeed,
                true, false, false, false, false, out newItems);
            Assert.Empty(again);
            Assert.False(newItems);

            var changed = Graph.Data("me/home");
            ((JsonObject)changed[2])["message"] = "Bob changed his news";
            container.ProcessPostsFromUser(changed, null, PostType.NewsFeed, SourceType.FromNewsFeed, true, false, false, false, false, out newItems);
            Assert.Single(container.Holder("200").Posts.NewsFeeds.TotalPosts);

            // With both content flags true, the changed text is stored as a second post beside the
            // old one, while Alice's unchanged posts stay at two.
            container.ProcessPostsFromUser(changed, null, PostType.NewsFeed, SourceType.FromNewsFeed, true, true, true, false, false, out newItems);
            Assert.True(newItems);
            Assert.Equal(new[] { "Bob's own news", "Bob changed his news" }, container.Holder("200").Posts.NewsFeeds.TotalPosts.Select(p => p.Title));
            Assert.Equal(2, container.Holder("100").Posts.NewsFeeds.TotalPosts.Count);
        }

        [Fact]
        public void PostsNoNewerThanTheWatermarkAreNotStoredUnlessForced()
        {
            // Alice's two posts are not newer than this watermark and Bob's is, so only Bob's is
            // stored, even though all three are returned.
            var container = new DatabaseContainer { NewestNewsFeedPost = new DateTime(2012, 5, 2, 8, 0, 0) };

            var returned = Graph.Read(container, "me/home", null, PostType.NewsFeed);

            Assert.Equal(3, returned.Count);
            Assert.Empty(container.Holder("100").Posts.NewsFeeds.TotalPosts);
            Assert.Single(container.Holder("200").Posts.NewsFeeds.TotalPosts);

            // force stores Alice's two posts despite the watermark.
            Graph.Read(container, "me/home", null, PostType.NewsFeed, force: true);
            Assert.Equal(2, container.Holder("100").Posts.NewsFeeds.TotalPosts.Count);
        }

        [Fact]
        public void ARereadPostTakesOverCommentsAndMonitoringFromTheOldCopy()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            var old = alice.Posts.NewsFeeds.TotalPosts[0];
            container.ProcessComments(Graph.Data("100_1/comments"), old);
            old.CommentsReadDate = new DateTime(2012, 6, 1);
            old.MonitoredDays = 5;
            old.FirstAddedDate = new DateTime(2012, 5, 1);
            old.DoMonitor = true;

            var changed = Graph.Data("me/home");
            ((JsonObject)changed[0])["message"] = "Hello again from Alice";
            // The content flags and the deleteOld position are true, so the changed 100_1 replaces
            // the old copy. The new object takes over its two comments, read date, monitored days
            // and first-added date, and the old copy stops being monitored.
            container.ProcessPostsFromUser(changed, null, PostType.NewsFeed, SourceType.FromNewsFeed, true, true, true, true, false, out _);

            var renewed = alice.Posts.NewsFeeds.TotalPosts.Single(p => p.ID == "100_1");
            Assert.NotSame(old, renewed);
            Assert.Equal(2, renewed.CommentsCount);
            Assert.Equal(new DateTime(2012, 6, 1), renewed.CommentsReadDate);
            Assert.Equal(5, renewed.MonitoredDays);
            Assert.Equal(new DateTime(2012, 5, 1), renewed.FirstAddedDate);
            Assert.False(old.DoMonitor);
            Assert.Equal(0, old.MonitoredDays);
        }

        [Fact]
        public void KindsWithoutAListAreRefused()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            var post = alice.Posts.NewsFeeds.TotalPosts[0];

            // PostType.All has no list of its own, so reading into it throws
            // ArgumentOutOfRangeException, and so does adding a post as PostType.Comment.
            Assert.Throws<ArgumentOutOfRangeException>(() => Graph.Read(container, "me/home", alice, PostType.All));
            Assert.Throws<ArgumentOutOfRangeException>(() => alice.Posts.AddPost(post, PostType.Comment));

            // PostsChanged is cleared first so the assertion shows that DeletePost sets it.
            alice.Posts.PostsChanged = false;
            alice.DeletePost(post);
            Assert.True(alice.Posts.PostsChanged);
            Assert.Single(alice.Posts.NewsFeeds.TotalPosts);
        }
    }
}
