/*
 * Represents one message inside a mail conversation and renders it for the reading pane, either as
 * an HTML table or as plain text. The sender, text and creation time are fixed at construction,
 * while MailPost sets Read and ParentPost. When the application settings enable localization and
 * supply a time zone, both renderings show CreatedLocalTime with a "(local time)" suffix;
 * otherwise they show Created unchanged.
 */
using System;
using System.Net;
using FBReader.Core.Interfaces;
using FBReader.Util;

namespace FBReader.Core
{
    [Serializable]
    internal class MailComment : IMailComment, IDisplayedInSystemNotification
    {
        #region IMailComment Members

        public string ID { get; protected set; }
        public FacebookStakeholder From { get; protected set; }
        public DateTime Created { get; protected set; }
        /// <summary>
        /// Treats Created as UTC and adds the zone's offset for that date: with a +02:00 offset,
        /// 10:00 becomes 12:00. Without localization settings it returns Created unchanged.
        /// </summary>
        public DateTime CreatedLocalTime
        {
            get
            {
                if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization && CoreShared.ApplicationSettings.LocalTimeZone != null)
                {
                    // get UTC offset for a specific date
                    TimeSpan utcOffset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(Created);
                    // apply utc offset
                    return Created.Add(utcOffset);
                }
                else
                    return Created;
            }
        }
        public string Message { get; protected set; }
        public bool Read { get; set; }
        public bool DisplayedInSystemNotification { get; set; }
        public IMailPost ParentPost { get; set; }
        public byte ShowedInPopupCount { get; set; }
        #endregion

        public MailComment(string commentid, FacebookStakeholder commentfrom, string commentmessage, DateTime createdtime)
        {
            ID = commentid;
            From = commentfrom;
            Created = createdtime;
            Message = commentmessage;
            // New comments start unread, so they count toward the parent post's TotalUnread until
            // they are marked read.
            Read = false;
        }

        public string ToHTMLString()
        {
            // Unread comments get a tinted background so they stand out from read ones.
            string background = Read ? "ffffff" : "edeff4";

            string pictureHTML = "";
            string fromprofilelink = From != null ? WebUtility.HtmlEncode(From.Name) : string.Empty;
            // The avatar and profile link are built only for a sender with a name and an ID other
            // than "0"; otherwise the HTML-encoded name is shown as plain text.
            if (From != null && !string.IsNullOrEmpty(fromprofilelink) && From.ID != "0")
            {
                pictureHTML = HTMLElements.AddImageWithLink(string.Format("http://graph.facebook.com/{0}/picture?type=square", From.ID), string.Format("http://www.facebook.com/{0}?sk=wall", From.ID), "Left");
                fromprofilelink = HTMLElements.AddLink(From.Name, string.Format("http://www.facebook.com/{0}?sk=wall", From.ID));
            }

            DateTime timetodisplay = Created;
            string appendTimeText = string.Empty;
            if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization && CoreShared.ApplicationSettings.LocalTimeZone != null)
            {
                timetodisplay = CreatedLocalTime;
                appendTimeText = " (local time)";
            }
            // Placeholders: {0} background, {4} avatar, {1} sender, {2} time, {5} local-time
            // suffix, {3} encoded message.
            return string.Format("<table border=\"1\" bgcolor=#{0} cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td>{4}{1} ({2}{5})<br>{3}<br></td></tr></table>", background, fromprofilelink, timetodisplay, WebUtility.HtmlEncode(Message), pictureHTML, appendTimeText);
        }

        public override string ToString()
        {
            DateTime timetodisplay = Created;
            string appendTimeText = string.Empty;
            if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization && CoreShared.ApplicationSettings.LocalTimeZone != null)
            {
                timetodisplay = CreatedLocalTime;
                appendTimeText = " (local time)";
            }
            string user = (From != null && !string.IsNullOrEmpty(From.Name)) ? From.Name : string.Empty;

            return string.Format("From: {0}: {1}.\n Create: {2}{3}", user, Message, timetodisplay, appendTimeText);
        }
    }
}
