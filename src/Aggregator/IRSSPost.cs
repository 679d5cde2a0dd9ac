/*
 * Declares what a feed item exposes: read-only content and dates, plus settable read, follow-up,
 * hidden and notified flags.
 */
using System;

namespace Aggregator.Core
{
    /// <summary>
    /// One item of an RSS feed.
    /// </summary>
    public interface IRSSPost
    {
        string Title { get; }
        string FeedName { get; }
        DateTime? Date { get; }
        bool Read { get; set; }
        DateTime AddedDate { get; }
        bool FollowUp { get; set; }
        string PlainTextPostContent { get; }
        bool IgnoreThisPost { get; set; }
        bool DisplayedInSystemNotification { get; set; }
    }
}
