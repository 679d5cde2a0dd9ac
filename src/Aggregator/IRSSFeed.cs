using System.Collections.Generic;

namespace Aggregator.Core
{
    /// <summary>
    /// An RSS feed with a cache of the items read from it.
    /// </summary>
    public interface IRSSFeed
    {
        string RSSName { get; set; }
        string RSSUrl { get; set; }
        bool Disabled { get; set; }
        bool DontKeepHistory { get; set; }
        int UnreadItemsCount { get; }
        int TotalItemsCount { get; }
        IEnumerable<IRSSPost> GetAllItemsFromWeb(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false);
        IEnumerable<IRSSPost> GetAllItemsFromCache(bool onlyUnreadItems, bool showHiddenPosts = false);
    }
}
