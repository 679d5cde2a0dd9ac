/*
 * Models one inbox conversation: its participants, the comments exchanged, and read and
 * notification state derived from those comments. Comments enter through AddComment, which drops
 * duplicates by content, links each comment back to this post and makes Message follow the last
 * comment added. Read, TotalUnread and DisplayedInSystemNotification are computed from the
 * comments on every read. FBUnread and FBUnseen only hold counts supplied through the constructor
 * or UpdateData. GetConversation renders the whole thread, or only its unread part, as HTML or
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FBReader.Core.Interfaces;
using FBReader.Util;

namespace FBReader.Core
{
    [Serializable]
    public class MailPost : IMailPost, IDisplayedInSystemNotification
    {
        #region IMailInstance Members

        public string ID { get; protected set; }
        public string Message { get; protected set; }
        public FacebookStakeholder From { get; protected set; }
        public List<FacebookStakeholder> To { get; protected set; }

        /// <summary>
        /// Used for update display because of complexity of column "To"
        /// </summary>
        public string CustomParticipants
        {
            get
            {
                return CustomParticipantsList();
            }
        }

        #region Next temporary -store immediately latest status

        DateTime lastupdate;
        /// <summary>
        /// The getter shifts the stored time by the configured zone's offset when localization is
        /// on; the setter stores the given time as is.
        /// </summary>
        public DateTime Update
        {
            get
            {
                if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization && CoreShared.ApplicationSettings.LocalTimeZone != null)
                {
                    // get UTC offset for a specific date
                    TimeSpan utcOffset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(lastupdate);
                    // apply utc offset
                    return lastupdate.Add(utcOffset);
                }
                else
                    return lastupdate;
            }
            set
            {
                // Only a changed time clears isread, so repeating the same update time leaves the
                // flag alone.
                if (lastupdate != value)
                {
                    isread = false; //again new comment or more we receive
                    lastupdate = value;
                }
            }
        }
        public int FBUnread { get; set; }
        public int FBUnseen { get; set; }

        public int TotalUnread
        {
            get
            {
                // Counts comments not yet read; a null Conversation counts as 0.
                return Conversation != null ? Conversation.Count(itm => !itm.Read) : 0;
            }
        }

        #endregion

        public List<IMailComment> Conversation { get; set; }

        public bool IsHidden { get; set; }

        bool isread;
        /// <summary>
        /// Getter of this property return isread value
        /// Setter of this property set isread value and marks every comment read or unread with it
        /// </summary>
        public bool Read
        {
            // True when no comment is unread, which includes an empty conversation.
            get
            {
                //no storage for that one is needed => perception
                return TotalUnread == 0;
            }
            set
            {
                isread = value;
                if (value)
                    MarkAllAsRead();
                else
                    Conversation.ForEach(itm => itm.Read = false);
            }
        }

        bool displayedInSystemNotification;
        public bool DisplayedInSystemNotification
        {
            get
            {
                // Recomputed from the comments on every read: true only when every comment has
                // been shown, and this replaces whatever the setter stored.
                displayedInSystemNotification = Conversation.Count(itm => !itm.DisplayedInSystemNotification) == 0;
                return displayedInSystemNotification;
            }
            set
            {
                displayedInSystemNotification = value;
            }
        }


        public byte ShowedInPopupCount { get; set; }

        #endregion

        public MailPost(string id, FacebookStakeholder from, List<FacebookStakeholder> to, string message, int unread, int unseen, DateTime updatetime)
        {
            ID = id;
            From = from;
            To = to;
            Update = updatetime;
            FBUnread = unread;
            FBUnseen = unseen;
            Message = message;

            Conversation = new List<IMailComment>();
        }

        private string CustomParticipantsList()
        {
            // Uses each stakeholder's ToString result, separated by commas without spaces.
            return string.Join(",", To);
        }

        public void AddComment(IMailComment comment)
        {
            // ParentPost is assigned before the duplicate check, so a comment rejected as a
            // duplicate still points at this post.
            comment.ParentPost = this;

            MailCommentContentComparer contentcompare = new MailCommentContentComparer();
            if (!Conversation.Contains(comment, contentcompare))
            {
                Conversation.Add(comment);
                Message = comment.Message;
            }
        }

        public void MarkAllAsRead()
        {
            foreach (IMailComment itm in Conversation)
                itm.Read = true;
        }

        public string GetConversation(bool NewToOld, bool HTMLcode, bool fullPost = true)
        {
            StringBuilder readingpanecontent = new StringBuilder();

            string participantHTML = string.Join("<br>", To.Select(holder => holder.NameWithLink));
            string participantsTable = string.Format("<table border=\"1\" bgcolor=#{0} cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td> In this Conversation:<br>{1}<br></td></tr></table><br>", "edeff4", participantHTML);

            string facebookLinkPageHTML = HTMLElements.AddLink("Open Facebook Inbox Messages page", "http://www.facebook.com/messages/") + "<br>";
            readingpanecontent.Append(facebookLinkPageHTML);

            readingpanecontent.Append(participantsTable);

            // Sorted by Created; NewToOld true puts the latest comment first.
            IEnumerable<IMailComment> comments = NewToOld ? Conversation.OrderByDescending(itm => itm.Created) : Conversation.OrderBy(itm => itm.Created);
            // A preview (fullPost false) of a post with unread comments shows only those comments;
            // once everything is read, the full thread is shown either way.
            if (!Read && !fullPost)
                comments = comments.Where(itm => !itm.Read);

            // HTML output concatenates each comment's table; text output joins their ToString
            // results with newlines.
            if (HTMLcode)
                readingpanecontent.Append(string.Join("", comments.Select(itm=>itm.ToHTMLString())));
            else
                readingpanecontent.Append(string.Join("\n", comments));
            return readingpanecontent.ToString();
        }

        public void UpdateData(DateTime newupdate, int unread, int unseen)
        {
            // Goes through the Update setter, so a new time clears isread.
            Update = newupdate;
            FBUnread = unread;
            FBUnseen = unseen;
        }

        public bool IsConversationContains(string text)
        {
            // Case-insensitive substring search over each comment's Message.
            return Conversation.Any(comment => comment.Message.Contains(text, StringComparison.OrdinalIgnoreCase));
        }
    }
}
