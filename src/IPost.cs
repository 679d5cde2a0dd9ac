/*
 * Defines the shared vocabulary for feed items. Three enums tag what kind of feed to refresh, what
 * kind of item a post is, and whether it came from the general feed or from a particular
 * stakeholder. IPost is the contract a feed post offers: identity and dates, sender and recipient
 * stakeholders, comment collections with unread tracking, monitoring settings, HTML rendering and
 * text search.
 */
using System;
using System.Collections.Generic;
using FBReader.Core;
using FBReader.Core.Interfaces;

namespace FBReader.Core
{
    /// <summary>
    /// Members take implicit integer values from their position, NewsFeed = 0 through Notes = 7, so
    /// inserting a member in the middle renumbers every member after it.
    /// </summary>
    [Serializable]
    public enum RefreshPostType
    {
        NewsFeed,
        Photo,
        Like,
        Status,
        WallFeed,
        All,
        Friends,
        Notes
    }
    /// <summary>
    /// Wider than RefreshPostType: it also names comment, mail, commented-on, tagged-in and
    /// new-friend items, and uses the singular Note (implicit value 11) where the refresh enum has
    /// Notes.
    /// </summary>
    [Serializable]
    public enum PostType
    {
        NewsFeed,
        Photo,
        Like,
        Status,
        WallFeed,
        All,
        Comment,
        MailPost,
        CommentedOn,
        TaggedIn,
        NewFriends,
        Note,
    }
    [Serializable]
    public enum SourceType
    {
        FromNewsFeed,
        FromSpecificStakeHolder
    }

    /// <summary>
    /// This is the base interface for any post in News Feed
    /// </summary>
    public partial interface IPost : IDisplayedInSystemNotification
    {
        String ID { get; }
        string Creator { get; }
        string Created { get; }
        string Updated { get; }
        string Title { get; }
        string FaceBookType { get; }
        FacebookStakeholder Belongsto { get; }
        IEnumerable<CommentPost> Comments { get; set; }
        IEnumerable<CommentPost> TransientComments { get; set; }
        int UnreadCommentsCount { get; }
        IEnumerable<CommentPost> UnreadComments{get;}
        int TransientCommentsCount { get; }
        int CommentsCount { get; }
        DateTime? CommentsReadDate { get; set; }
        string HTMLContent { get; }
        bool Read { get; set; }
        bool FollowUp{get;set;}

        bool IsStillMonitored { get; }
        DateTime AddedDate { get; set; }
        DateTime FirstAddedDate { get; set; }
        string GetCommentsContent(bool unreadOnly);
        int NotDisplayedInNotifcationToastCount {get;}
        FacebookStakeholder ToStakeHolder { get; set; }
        FacebookStakeholder FromStakeHolder { get; set; }
        String  FromStakeholderID { get; set; }
        String ToStakeholderID { get; set; }
        String ToStakeHolderName { get; set; }
        String FromStakeHolderName { get; set; }
        PostType PostType { get; }
        bool IsHidden { get; set; }

        bool IsCommentContains(string text);

        AlignmentOptions TextAlignment { get; set; }

        bool IsPossiblyNotallowToCommentOn { get; }
        Dictionary<String, object> Columns { get; }
        String CreatedOrUpdatedDate { get; }
        DateTime CreatedOrUpdatedDateLocalized { get; }
        DateTime NewestCreatedOrUpdatedDate { get; }
        bool Contains(String text);
        bool DoMonitor { get; set; }
        bool IsMonitored { get; }
        int MonitoredDays { get; set; }
        string AddHeaderLink();
        string FacebookLink { get; }
        string GetCommentsContentHTML(bool unreadOnly);
        void SetMonitorStatus(bool setToMonitor, int monitorDays);
        void MarkAllCommentsAsRead();
    }
}
