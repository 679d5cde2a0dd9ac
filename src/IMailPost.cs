/*
 * Describes a mail thread: sender, recipients, message, comment list and read counters, with
 * operations to add comments, mark everything read, refresh counters, and render or search the
 * conversation as plain text or HTML.
 */
using System;
using System.Collections.Generic;
using FBReader.Core.Interfaces;

namespace FBReader.Core
{
    public interface IMailPost : IDisplayedInSystemNotification
    {
        String ID { get; }
        String Message { get; }
        FacebookStakeholder From { get; }
        List<FacebookStakeholder> To { get; }
        String CustomParticipants { get; }
        DateTime Update { get; set; }
        int FBUnread { get; set; }
        int FBUnseen { get; set; }
        int TotalUnread { get; }
        bool IsHidden { get; set; }
        bool Read { get; set; }
        List<IMailComment> Conversation { get; set; }
        void AddComment(IMailComment comment);
        void MarkAllAsRead();
        String GetConversation(bool NewToOld, bool HTMLcode, bool fullPost = true);
        void UpdateData(DateTime newupdate, int unread, int unseen);
        bool IsConversationContains(string text);
        /// <summary>
        /// Hides the inherited member of the same name, but one public implementing property
        /// satisfies both declarations.
        /// </summary>
        new byte ShowedInPopupCount { get; set; }
    }
}
