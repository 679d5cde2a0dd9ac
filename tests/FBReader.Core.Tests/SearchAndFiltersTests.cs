/*
 * Checks the Search helpers and the container's post, notification and ignore filters on the
 * container built by CountsTests.Everything. Search matches ignore case. Each filter's DisplayText
 * adds a count in brackets, and the second test expects that count to follow read state.
 */
using System.Linq;
using Xunit;

namespace FBReader.Core.Tests
{
    public class SearchAndFiltersTests
    {
        [Fact]
        public void SearchFindsPostsNotificationsFeedsAndMail()
        {
            var container = CountsTests.Everything();

            // The ids are sorted before comparing, so the order the search returns them in does
            // not matter.
            Assert.Equal(new[] { "100_14", "100_2", "200_3" }, Search.PostsSearch.SearchInContainer(container, "BOB").Select(p => p.ID).OrderBy(id => id));
            Assert.Equal(9, Search.PostsSearch.SearchInContainer(container, "alice page").Count());
            // An empty search text limited to PostType.Photo returns the one photo post.
            Assert.Equal(new[] { "500" }, Search.PostsSearch.SearchInStakeholders(container.GetAllHolders(), "", PostType.Photo).Select(p => p.ID));
            Assert.Equal(new[] { "100_13" }, Search.PostsSearch.SearchInStakeholders(container.GetAllHolders(), "flash", PostType.WallFeed).Select(p => p.ID));
            Assert.Equal("Bob commented on your status", Search.NotificationsSearch.SearchInAllNotifications(container, "COMMENTED").Single().Title);
            // With the notification marked read, the count with true drops to 0 while the count
            // with false stays 1.
            container.GetNotificationsFromCache(false)[0].Read = true;
            Assert.Equal(0, Search.NotificationsSearch.CountInAllNotifications(container, "commented", true));
            Assert.Equal(1, Search.NotificationsSearch.CountInAllNotifications(container, "commented", false));
            Assert.Equal("Weather today", Search.RSSFeedsSearch.Search(container.FeedsContainer, "ALL DAY").Single().Title);
            // A null feeds container gives an empty result.
            Assert.Empty(Search.RSSFeedsSearch.Search(null, "day"));
            Assert.Single(Search.InboxSearch.Search(container, "hello bob"));
            Assert.Empty(Search.InboxSearch.Search(container, "goodbye"));
        }

        [Fact]
        public void FiltersShowTheirUnreadCount()
        {
            var container = CountsTests.Everything();
            // With Bob's post read, "bob" still matches three posts through GetPosts(false), but
            // DisplayText shows (2), so it counts only unread posts.
            container.Holder("200").Posts.NewsFeeds.TotalPosts[0].Read = true;

            var postFilter = container.AddNewPostFilter("bob");
            var notificationFilter = container.AddNewNotificationFilter("likes");
            var ignoreFilter = container.AddNewIgnoreFilter("Alice");

            Assert.Equal("bob (2)", postFilter.DisplayText);
            Assert.Equal(3, postFilter.GetPosts(false).Count());
            Assert.Equal("likes (1)", notificationFilter.DisplayText);
            Assert.Equal("Alice (8)", ignoreFilter.DisplayText);
            Assert.Same(ignoreFilter, container.GetIgnoreFilters(true).Single());

            // An inactive ignore filter is left out of GetIgnoreFilters(true) but still listed by
            // GetIgnoreFilters().
            ignoreFilter.ActiveFilter = false;
            Assert.Empty(container.GetIgnoreFilters(true));
            Assert.Single(container.GetIgnoreFilters());

            container.DeletePostFilter(postFilter);
            container.DeleteNotificationFilter(notificationFilter);
            container.DeleteIgnoreFilter(ignoreFilter);
            Assert.True(container.UserFilters.IsEmptyPostsFilters && container.UserFilters.IsEmptyNotificationsFilters);
            Assert.Empty(container.GetIgnoreFilters());
        }

        [Fact]
        public void FiltersKeepToTheirTypeAndToDisabledHolders()
        {
            var container = CountsTests.Everything();
            // Bob is disabled so that only the filter with InDisabledStakehoders set sees 200_3.
            container.Holder("200").Disabled = true;

            var photos = new PostFilter(container, "a", PostType.Photo);
            var enabled = new PostFilter(container, "writes");
            var disabled = new PostFilter(container, "bob") { InDisabledStakehoders = true };
            // UpdateDisplayText is called after InDisabledStakehoders is set so that the count
            // reflects it.
            disabled.UpdateDisplayText();

            // The "a" filter limited to photos returns only 500.
            Assert.Equal(new[] { "500" }, photos.GetPosts(true).Select(p => p.ID));
            Assert.Equal(new[] { "100_2" }, enabled.GetPosts(false).Select(p => p.ID));
            Assert.Equal("bob (1)", disabled.DisplayText);
            Assert.Equal(new[] { "200_3" }, disabled.GetPosts(true).Select(p => p.ID));
            Assert.Single(enabled.GetPostsFromStakeholders(container.GetAllHolders(), true));
        }
    }
}
