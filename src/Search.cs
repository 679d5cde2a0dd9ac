using System;
using System.Collections.Generic;
using System.Linq;
using Aggregator.Core;
using FBReader.Core.Interfaces;
using FBReader.Util;

namespace FBReader.Core
{
    /// <summary>
    /// Contains functions used for searching in FBReader
    /// </summary>
    public static class Search
    {
        /// <summary>
        /// Search in posts
        /// </summary>
        public static class PostsSearch
        {
            /// <summary>
            /// Searches in all posts for the given text
            /// </summary>
            /// <param name="fbContainer">Local facebook database</param>
            /// <param name="text">Text to search</param>
            /// <returns>Posts contains the given string</returns>
            public static IEnumerable<IPost> SearchInContainer(DatabaseContainer fbContainer, string text)
            {
                // Only the container is checked here, so a null text is passed on and reaches the
                // string matching in SearchInPosts.
                if (fbContainer == null)
                    throw new ArgumentNullException("fbContainer");
                // PostType.All means posts of every type from every holder are searched, with no
                // filter on post type.
                return SearchInStakeholders(fbContainer.GetAllHolders(), text, PostType.All);
            }

            /// <summary>
            /// Searches in the given stakeholders for posts that contains given text
            /// </summary>
            /// <param name="holders">Stakeholders to search in their posts</param>
            /// <param name="text">Text to search</param>
            /// <param name="type">Specify the type of the posts to search in it</param>
            /// <returns>Posts contains the given string</returns>
            public static IEnumerable<IPost> SearchInStakeholders(IEnumerable<FacebookStakeholder> holders, string text, PostType type)
            {
                List<IPost> filtered;

                // NewsFeed and WallFeed are handled together, so asking for either one returns
                // posts of both types, taken from NewsAndWallFeeds rather than AllPosts.
                if (type == PostType.NewsFeed || type == PostType.WallFeed)
                    filtered = holders.SelectMany(holder => holder.Posts.NewsAndWallFeeds)
                                      .Where(post => post.PostType == PostType.NewsFeed || post.PostType == PostType.WallFeed)
                                      .ToList();
                else if (type == PostType.All)
                    filtered = holders.SelectMany(holder => holder.Posts.AllPosts).ToList();
                else
                    filtered = holders.SelectMany(holder => holder.Posts.AllPosts)
                                      .Where(post => post.PostType == type)
                                      .ToList();

                // The filtered list is built eagerly with ToList, so the holders are read once
                // here, while the text match below stays deferred until the result is enumerated.
                return SearchInPosts(filtered, text);
            }

            /// <summary>
            /// Searches in the given posts for posts that contains given text
            /// </summary>
            /// <param name="posts">Posts to search in it</param>
            /// <param name="text">Text to search</param>
            /// <returns>Posts contains the given string</returns>
            public static IEnumerable<IPost> SearchInPosts(IEnumerable<IPost> posts, string text)
            {
                // A post matches on its title, its comments or the name of the holder it belongs
                // to, ignoring case under the current culture. Comments are checked only when the
                // list is not null.
                var containedPosts = posts.Where(post => post.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase) ||
                                                         (post.Comments != null && post.IsCommentContains(text)) ||
                                                         post.Belongsto.Name.Contains(text, StringComparison.CurrentCultureIgnoreCase));
                // Newest posts come first. The whole match set has to be read before the first
                // item can be returned.
                return containedPosts.OrderByDescending(post => post.AddedDate);
            }
        }

        /// <summary>
        /// Search in facebook notifications
        /// </summary>
        public static class NotificationsSearch
        {
            /// <summary>
            /// Searches in facebook notifications
            /// </summary>
            /// <param name="fbContainer">Local facebook database</param>
            /// <param name="text">Test to search</param>
            /// <returns>Notifications contains the given string</returns>
            public static IEnumerable<IRSSPost> SearchInAllNotifications(DatabaseContainer fbContainer, string text)
            {
                if (fbContainer == null)
                    throw new ArgumentNullException("fbContainer");
                var notifications = fbContainer.GetNotificationsFromCache(false);
                var pagesNotifications = fbContainer.GetPagesNotificationsFromCache(false);
                // Both lists are materialised first, so Union removes an item only when it appears
                // in both lists under the item type's own equality.
                var notificationsContains = notifications.Where(itm => itm.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase)).ToList();
                var pageNotificationsContains = pagesNotifications.Where(itm => itm.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase)).ToList();
                // Union also collapses duplicates within a single list, so the result can be
                // shorter than the two match counts added together.
                return notificationsContains.Union(pageNotificationsContains);
            }

            /// <summary>
            /// Count of notifications contains the given text
            /// </summary>
            /// <param name="fbContainer">Local facebook database</param>
            /// <param name="text">Test to search</param>
            /// <param name="unreadonly">Including the read notifications or not</param>
            /// <returns>Count of notifications which have been found</returns>
            public static int CountInAllNotifications(DatabaseContainer fbContainer, string text, bool unreadonly)
            {
                if (fbContainer == null)
                    throw new ArgumentNullException("fbContainer");
                var notifications = fbContainer.GetNotificationsFromCache(false);
                var pagesNotifications = fbContainer.GetPagesNotificationsFromCache(false);
                var notificationsContains = notifications.Where(itm => itm.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase)).ToList();
                var pageNotificationsContains = pagesNotifications.Where(itm => itm.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase)).ToList();

                // When unreadonly is true, only notifications whose Read flag is false are
                // counted. The count uses the same Union as the search, so the numbers stay
                // consistent with it.
                if (unreadonly)
                    return (notificationsContains.Union(pageNotificationsContains).Count(itm => !itm.Read));
                return (notificationsContains.Union(pageNotificationsContains).Count());
            }
        }

        /// <summary>
        /// RSS Feeds search
        /// </summary>
        public static class RSSFeedsSearch
        {
            /// <summary>
            /// Searches the given string in the posts of the given RSS feeds
            /// </summary>
            /// <param name="feedsContainer">Container of RSS feeds</param>
            /// <param name="text">Text to search</param>
            /// <returns>Posts which contains the given string</returns>
            public static IEnumerable<IRSSPost> Search(Aggregator.Data.RSSFeedsContainer feedsContainer, string text)
            {
                // A null container gives an empty list rather than an exception, unlike the
                // notification and post searches.
                if (feedsContainer != null)
                    return SearchInFeeds(feedsContainer.GetFeeds(), text);
                return new List<IRSSPost>();
            }

            /// <summary>
            /// Searches in the given feeds for posts that contains given text
            /// </summary>
            /// <param name="feeds">System message feeds to search in it</param>
            /// <param name="text">Text to search</param>
            /// <returns>Posts of system message feeds contains the given string</returns>
            public static IEnumerable<IRSSPost> SearchInFeeds(IEnumerable<IRSSFeed> feeds, string text)
            {
                // Items are read from each feed's cache, and both flags are passed as false.
                return SearchInPosts(feeds.SelectMany(feed => feed.GetAllItemsFromCache(false, false)), text);
            }

            /// <summary>
            /// Searches in the given posts for the posts that contains given string
            /// </summary>
            /// <param name="posts">System message posts to search in it</param>
            /// <param name="text">Text to search</param>
            /// <returns>Notifications contains the given string</returns>
            public static IEnumerable<IRSSPost> SearchInPosts(IEnumerable<IRSSPost> posts, string text)
            {
                // The plain text body is tested only when it is non-empty, but the title is always
                // tested. That means a post with no body can still match on its title.
                return posts.Where(post => (!string.IsNullOrEmpty(post.PlainTextPostContent) && post.PlainTextPostContent.Contains(text, StringComparison.CurrentCultureIgnoreCase)) ||
                                                  post.Title.Contains(text, StringComparison.CurrentCultureIgnoreCase)
                                                  );
            }
        }

        /// <summary>
        /// Inbox search 
        /// </summary>
        public static class InboxSearch
        {
            /// <summary>
            /// Searches in inbox Posts for given text
            /// </summary>
            /// <param name="fbContainer">Local facebook database</param>
            /// <param name="text">Text to search</param>
            /// <returns>Messages contains the given string</returns>
            public static IEnumerable<IMailPost> Search(DatabaseContainer fbContainer, string text)
            {
                // There is no null check, so a null container fails at this call rather than with
                // ArgumentNullException.
                var inboxItems = fbContainer.GetInboxItems(false);
                return inboxItems.Where(itm => itm.IsConversationContains(text));
            }
        }
    }
}
