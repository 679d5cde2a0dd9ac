/*
 * Checks how DatabaseContainer merges friends read from the Graph data, and how comments are read
 * onto a post, rendered and kept across re-reads.
 */
using System;
using System.Linq;
using Xunit;

namespace FBReader.Core.Tests
{
    public class FriendsAndCommentsTests
    {
        [Fact]
        public void FriendsAreAddedOnceAndUpdatedInPlace()
        {
            var container = new DatabaseContainer();

            var read = container.ProcessFriends(Graph.Data("me/friends"));
            var bob = container.Friends.Single(f => f.ID == "200");
            // Reading the same friends again adds no duplicates and keeps the existing objects.
            // AddMe adds the user only once, after the friends.
            container.ProcessFriends(Graph.Data("me/friends"));
            container.AddMe(new FacebookStakeholder("1", "Me Myself", null, true, true));
            container.AddMe(new FacebookStakeholder("1", "Me Myself", null, true, true));

            Assert.Equal(new[] { "200", "300" }, read.Select(f => f.ID));
            Assert.Equal(new[] { "200", "300", "1" }, container.Friends.Select(f => f.ID));
            Assert.Same(bob, container.Friends[0]);
            Assert.Equal("Bob User", bob.Name);
        }

        [Fact]
        public void CommentsAreReadOntoThePostAndShown()
        {
            var container = Graph.NewsFeed();
            var post = container.Holder("100").Posts.NewsFeeds.TotalPosts[0];

            var comments = container.ProcessComments(Graph.Data("100_1/comments"), post);

            Assert.Equal(2, post.CommentsCount);
            Assert.Equal(3L, comments[0].Likes);
            Assert.Equal(0L, comments[1].Likes);
            // The comment reuses the holder's own name string rather than an equal copy.
            Assert.Same(container.Holder("200").Name, comments[0].FromStakeHolderName);
            Assert.Equal("<a href=\"http://www.facebook.com/bob.user\">Bob User</a>:Nice one (3 likes)", comments[0].ToString());
            Assert.Contains("Nice one (3 likes) - at " + new DateTime(2012, 5, 1, 11, 0, 0), comments[0].ToStringHTML());
            Assert.Equal(2, post.UnreadCommentsCount);
            Assert.Contains("Agreed", post.GetCommentsContent(false));
            Assert.Contains("Comments:", post.HTMLContent);
            Assert.True(post.IsCommentContains("agreed"));
        }

        [Fact]
        public void CommentStateIsCarriedOverWhenTheCommentsAreReadAgain()
        {
            var container = Graph.NewsFeed();
            var post = container.Holder("100").Posts.NewsFeeds.TotalPosts[0];
            var first = container.ProcessComments(Graph.Data("100_1/comments"), post);
            first[0].Read = true;
            first[0].DisplayedInSystemNotification = true;
            first[0].MonitoredDays = 7;

            // The second read carries Read, DisplayedInSystemNotification and MonitoredDays over
            // from the earlier comment with the same ID.
            var second = container.ProcessComments(Graph.Data("100_1/comments"), post);

            Assert.True(second[0].Read);
            Assert.True(second[0].DisplayedInSystemNotification);
            Assert.Equal(7, second[0].MonitoredDays);
            Assert.Equal(new[] { "100_1_2" }, post.UnreadComments.Select(c => c.ID));
            // With true, the HTML leaves out read comments, so the text of the read Nice one
            // comment is missing.
            Assert.DoesNotContain("Nice one", post.GetCommentsContentHTML(true));
            Assert.Contains("Nice one", post.GetCommentsContentHTML(false));

            // MarkAllCommentsAsRead also marks each comment as shown in system notifications.
            post.MarkAllCommentsAsRead();
            Assert.Equal(0, post.UnreadCommentsCount);
            Assert.All(post.Comments, c => Assert.True(c.DisplayedInSystemNotification));
            Assert.Equal(string.Empty, post.GetCommentsContentHTML(true));
        }
    }
}
