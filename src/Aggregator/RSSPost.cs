/*
 * Settable item of an RSS feed, serialized with its feed. It keeps reference equality, so Union in
 * RSSFeed merges an item only when the cached instance itself was reused.
 */
using System;
using Aggregator.Core;

namespace Aggregator.Data
{
    [Serializable]
    public class RSSPost : IRSSPost
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Guid { get; set; }
        public string FeedName { get; set; }
        public DateTime? Date { get; set; }
        public bool Read { get; set; }
        public DateTime AddedDate { get; set; }
        public bool FollowUp { get; set; }
        public string PlainTextPostContent { get; set; }
        public bool IgnoreThisPost { get; set; }
        public bool DisplayedInSystemNotification { get; set; }
    }
}
