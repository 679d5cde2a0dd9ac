/*
 * Checks how DatabaseContainer.ProcessInboxPosts turns the me/inbox answer into mail threads, how
 * a thread tracks read state and unread counts, and how the mail comparers match threads and
 * comments. Each test reads the same single-thread answer afresh. Where a case needs a missing
 * sender, missing comments or a later update time, the test changes that JsonObject in place
 * before processing it.
 */
using System;
using System.Linq;
using Facebook;
using Xunit;

namespace FBReader.Core.Tests
{
    public class InboxTests
    {
        [Fact]
        public void ANewThreadHoldsItsMessageAndComments()
        {
            var container = new DatabaseContainer();

            // The thread's participants also become holders, in the order 200 then 1, as asserted
            // below.
            var threads = container.ProcessInboxPosts(Graph.Data("me/inbox"));

            var thread = threads.Single();
            Assert.Same(thread, container.GetInboxItems(true).Single());
            Assert.Equal("200", thread.From.ID);
            Assert.Equal("Bob User,Me Myself", thread.CustomParticipants);
            Assert.Equal(new[] { "Hi there", "Hello Bob", "How are you?" }, thread.Conversation.Select(c => c.Message));
            // The thread's Message is the last of its three conversation entries.
            Assert.Equal("How are you?", thread.Message);
            Assert.Equal(3, thread.TotalUnread);
            Assert.Equal(new[] { "200", "1" }, container.GetAllHolders().Select(h => h.ID));
            // With these arguments the conversation text is expected newest first, so "How are
            // you?" comes before "Hello Bob".
            var text = thread.GetConversation(true, false);
            Assert.True(text.IndexOf("How are you?") < text.IndexOf("Hello Bob"));
            Assert.Contains("Hello Bob", thread.GetConversation(false, true));
            // The match ignores case.
            Assert.True(thread.IsConversationContains("HOW ARE"));
            Assert.False(thread.IsConversationContains("goodbye"));

            // With from and to removed and a new id, the thread's sender falls back to a holder
            // with id "0".
            var unknown = Graph.Data("me/inbox");
            ((JsonObject)unknown[0]).Remove("from");
            ((JsonObject)unknown[0]).Remove("to");
            ((JsonObject)unknown[0])["id"] = "t2";
            Assert.Equal("0", new DatabaseContainer().ProcessInboxPosts(unknown).Single().From.ID);
        }

        [Fact]
        public void AnUpdatedThreadWithoutCommentsGetsANewMessageNote()
        {
            var container = new DatabaseContainer();
            var thread = container.ProcessInboxPosts(Graph.Data("me/inbox")).Single();
            // Marking all as read takes the thread out of GetInboxItems(true).
            thread.MarkAllAsRead();
            Assert.Empty(container.GetInboxItems(true));

            var again = Graph.Data("me/inbox");
            // Reading the same answer again adds no comments and keeps the thread read.
            container.ProcessInboxPosts(again);
            Assert.Equal(3, thread.Conversation.Count);
            Assert.True(thread.Read);

            // The comments are removed and both the update time and the unread count are raised.
            // On reread the thread gets no comments to merge, so it is expected to append one note
            // entry, take the new unread count and update time, and count as unread again.
            var later = (JsonObject)again[0];
            later.Remove("comments");
            later["updated_time"] = "2012-05-05T10:00:00+0000";
            later["unread"] = 2L;
            container.ProcessInboxPosts(again);

            Assert.Equal("New inbox message(s)", thread.Conversation.Last().Message);
            Assert.Equal(2, thread.FBUnread);
            // An updated_time given at +0000 is expected back as 10:00, with no zone shift.
            Assert.Equal(new DateTime(2012, 5, 5, 10, 0, 0), thread.Update);
            Assert.Equal(1, container.GetInboxCount(true));
        }

        [Fact]
        public void ReadingAThreadMarksAllItsComments()
        {
            var container = new DatabaseContainer();
            var thread = container.ProcessInboxPosts(Graph.Data("me/inbox")).Single();

            // The Read setter reaches every comment: false leaves all three unread, and true
            // brings TotalUnread to 0.
            thread.Read = false;
            Assert.False(thread.Read);
            Assert.Equal(3, thread.TotalUnread);

            thread.Read = true;
            Assert.True(thread.Read);
            Assert.Equal(0, thread.TotalUnread);
            Assert.Single(container.GetInboxItems(false));
            // ResetMailPost empties the container's inbox, so even GetInboxItems(false) returns
            // nothing.
            container.ResetMailPost();
            Assert.Empty(container.GetInboxItems(false));
        }

        [Fact]
        public void MailComparersMatchByIdOrByText()
        {
            var container = new DatabaseContainer();
            var thread = container.ProcessInboxPosts(Graph.Data("me/inbox")).Single();
            // A second container reads the same answer, giving the same ids and texts in separate
            // objects.
            var other = new DatabaseContainer().ProcessInboxPosts(Graph.Data("me/inbox")).Single();
            var first = thread.Conversation[0];
            var second = thread.Conversation[1];

            Assert.True(new MailPostIDComparer().Equals(thread, other));
            Assert.False(new MailPostIDComparer().Equals(thread, null));
            Assert.True(new MailCommentIDComparer().Equals(first, other.Conversation[0]));
            Assert.False(new MailCommentIDComparer().Equals(first, second));
            Assert.True(new MailCommentContentComparer().Equals(first, other.Conversation[0]));
            Assert.False(new MailCommentContentComparer().Equals(first, second));
            // The content comparer treats two nulls as equal, while the id comparer returns false
            // when one side is null.
            Assert.True(new MailCommentContentComparer().Equals(null, null));
        }
    }
}
