/*
 * Checks how a DatabaseContainer keeps stakeholders and categories, starting from the news feed
 * that Graph.NewsFeed reads in (holders 100 and 200). The holder test walks one container through
 * adding, filtering, deleting and resetting. The category test checks that a duplicate category,
 * or removing one still in use, is refused with a message box, which Dialogs.Answer closes so the
 * test does not block.
 */
using System;
using System.Linq;
using Xunit;

namespace FBReader.Core.Tests
{
    public class HoldersAndCategoriesTests
    {
        [Fact]
        public void HoldersAreAddedFilteredResetAndDeleted()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            var bob = container.Holder("200");
            // Carol is added disabled, so she is listed by GetAllHolders but left out of
            // ActiveStakeholders.
            var carol = new FacebookStakeholder("300", "Carol", null, true, true) { Disabled = true };
            container.AddHolder(carol);
            // Only Alice sets RefreshPhotos, which is why ActiveStakeholdersForRefresh holds her
            // alone.
            alice.RefreshPhotos = true;
            var post = bob.Posts.NewsFeeds.TotalPosts[0];
            // Monitoring is turned off and then on with 100000, so the post shows up in
            // GetAllMonitoringPosts; DeletePost is then expected to bring MonitoredDays back to 0.
            post.SetMonitorStatus(false, 0);
            post.SetMonitorStatus(true, 100000);

            Assert.Equal(new[] { alice, bob, carol }, container.GetAllHolders());
            Assert.Equal(new[] { alice, bob }, container.ActiveStakeholders);
            Assert.Equal(new[] { alice }, container.ActiveStakeholdersForRefresh);
            Assert.Equal(new[] { post }, container.GetAllMonitoringPosts());

            bob.DeletePost(post);
            Assert.Empty(bob.Posts.AllPosts);
            Assert.Equal(0, post.MonitoredDays);
            bob.AddPost(post);
            Assert.Single(bob.Posts.NewsFeeds.TotalPosts);

            // ResetStakeholders keeps the holders, since Bob can still be deleted afterwards, but
            // empties every holder's posts.
            container.ResetStakeholders();
            Assert.Empty(container.GetAllHolders().SelectMany(h => h.Posts.AllPosts));

            container.DeleteStakeHolder(bob);
            Assert.Equal(new[] { alice, carol }, container.GetAllHolders());
        }

        [Fact]
        public void CategoriesRefuseDuplicatesAndRemovalWhileInUse()
        {
            var container = Graph.NewsFeed();
            var friends = new Category { CategoryName = "Friends" };
            var work = new Category { CategoryName = "Work" };
            container.AddCategory(friends);
            container.AddCategory(work);

            Assert.Equal(new[] { "Can't add category" }, Dialogs.Answer(() => container.AddCategory(friends)));
            Assert.Equal(new ICategory[] { friends, work }, container.GetCategories());
            Assert.Same(work, container.GetCategoryAt(1));

            container.Holder("100").AddToCategory(work);
            Assert.Equal(new[] { "Can't delete category" }, Dialogs.Answer(() => container.RemoveCategory(work)));
            Assert.Equal(2, container.CategoriesCount);

            // ClearCategories leaves both categories listed but lets work be removed afterwards
            // without a message box.
            container.ClearCategories();
            container.RemoveCategory(work);
            Assert.Equal(new ICategory[] { friends }, container.GetCategories());
            // With one category left, index 1 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => container.GetCategoryAt(1));
        }
    }
}
