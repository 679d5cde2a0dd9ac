/*
 * Checks that a news feed read with no holder files each post under the holder whose id begins the
 * post id (100_1 under 100) and creates those holders. It also checks that a post whose sender was
 * removed is left out of the result.
 */
using System.Linq;
using Xunit;

namespace FBReader.Core.Tests
{
    public class NewsFeedTests
    {
        [Fact]
        public void NewsFeedIsFiledUnderTheHolderWhoseIdPrefixesThePost()
        {
            var container = new DatabaseContainer();
            bool newItems;
            // The trailing out argument reports whether anything new was stored.
            var posts = container.ProcessPostsFromUser(Graph.Data("me/home"), null, PostType.NewsFeed, SourceType.FromNewsFeed,
                true, false, false, false, false, out newItems);

            Assert.True(newItems);
            Assert.Equal(3, posts.Count);
            var alice = container.Holder("100");
            var bob = container.Holder("200");
            Assert.Equal(new[] { "100", "200" }, container.GetAllHolders().Select(h => h.ID));
            Assert.Equal(new[] { "100_1", "100_2" }, alice.Posts.NewsFeeds.TotalPosts.Select(p => p.ID));
            Assert.Equal(new[] { "200_3" }, bob.Posts.NewsFeeds.TotalPosts.Select(p => p.ID));
            // Post 100_2 is written by Bob on Alice's page, so it is filed under Alice, with Bob
            // as the sender and Alice as the target.
            var onAlicesPage = alice.Posts.NewsFeeds.TotalPosts[1];
            Assert.Equal("Bob User", onAlicesPage.FromStakeHolderName);
            Assert.Equal("Alice Page", onAlicesPage.ToStakeHolderName);
            Assert.Same(alice, onAlicesPage.Belongsto);
            // The HTML content escapes the apostrophe as &#39;.
            Assert.Contains("Bob writes on Alice&#39;s page", onAlicesPage.HTMLContent);

            var withoutSender = Graph.Data("me/home");
            ((global::Facebook.JsonObject)withoutSender[0]).Remove("from");
            posts = new DatabaseContainer().ProcessPostsFromUser(withoutSender, null, PostType.NewsFeed, SourceType.FromNewsFeed,
                true, false, false, false, false, out newItems);
            Assert.Equal(new[] { "100_2", "200_3" }, posts.Select(p => p.ID));
        }
    }
}
