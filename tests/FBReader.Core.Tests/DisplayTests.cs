/*
 * Checks how posts render to HTML and how they derive links, local dates and monitoring state.
 * Wall reads holder 100's wall feed and notes from the Graph data and returns the six wall posts
 * followed by the note. Each index below therefore names one kind of post: video, link, photo,
 * flash, story, picture, then the note.
 */
using System;
using System.Linq;
using Xunit;

namespace FBReader.Core.Tests
{
    public class DisplayTests
    {
        private static IPost[] Wall()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            Graph.Read(container, "100/feed", alice, PostType.WallFeed);
            Graph.Read(container, "100/notes", alice, PostType.Note);
            return alice.Posts.WallFeeds.TotalPosts.Concat(alice.Posts.Notes.TotalPosts).ToArray();
        }

        [Fact]
        public void EachTypeOfPostIsRenderedWithItsParts()
        {
            var posts = Wall();
            // Each HTMLContent read renders the post again, which is why the link post is read a
            // second time after a column is removed.
            string video = posts[0].HTMLContent, link = posts[1].HTMLContent, photo = posts[2].HTMLContent,
                swf = posts[3].HTMLContent, story = posts[4].HTMLContent, picture = posts[5].HTMLContent;

            // Ampersands in links are escaped as &amp; in the HTML, while FacebookLink keeps the
            // raw & character.
            Assert.Contains("http://www.facebook.com/permalink.php?story_fbid=10&amp;id=100", video);
            Assert.Contains("(<a href=\"http://video.example/v\"><font color=\"ffffff\">Source</font></a>)", video);
            Assert.Contains("From/By: <a href=\"http://www.facebook.com/alicepage\">Alice Page</a>", video);
            Assert.Contains("Belongs to: <a href=\"http://www.facebook.com/alicepage\">Alice Page</a>", video);
            Assert.Contains("Watch this<br>", video);
            Assert.Contains("<a href=\"http://video.example/v\"><img src=\"http://pics.example/v.jpg\" alt=\"\" align=\"left\"></a>", video);
            Assert.Contains("video caption<br>video description", video);
            Assert.Contains("Alice Page shared a link<br>", link);
            Assert.Contains("<a href=\"http://news.example/article\">An article</a>", link);
            // Without its link column, the link post loses its preview picture.
            posts[1].Columns.Remove("link");
            link = posts[1].HTMLContent;
            Assert.DoesNotContain("pics.example/l.jpg", link);
            Assert.Contains("Our new photo<br>", photo);
            Assert.Contains("<a href=\"http://www.facebook.com/photo.php?fbid=1\">Spring album</a>", photo);
            Assert.Contains("A flash toy<br>", swf);
            Assert.Contains("<table border=\"1\"", story);
            Assert.Contains("is now friends with <a href=\"http://www.facebook.com/200?sk=wall\">Bob User</a>", story);
            Assert.Contains("<img src=\"http://pics.example/u.jpg\" alt=\"\" align=\"left\">", picture);
            // Left is the default alignment and is written into the opening paragraph tag.
            Assert.StartsWith("<p align=\"Left\">", picture);
        }

        [Fact]
        public void AlignmentMovesTheHeaderAndTheImages()
        {
            var post = Wall()[0];
            // Right alignment swaps the header table cells and aligns images to the right.
            post.TextAlignment = AlignmentOptions.Right;

            var html = post.HTMLContent;

            Assert.StartsWith("<p align=\"Right\">", html);
            Assert.Contains("<td ALIGN=Left></td><td  ALIGN=Right><a href", html);
            Assert.Contains("align=\"right\"", html);
        }

        [Fact]
        public void NotesAndLinksOfPosts()
        {
            var posts = Wall();
            var note = posts[6];

            Assert.Equal("A note", note.Title);
            Assert.StartsWith("<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\" font size=\"15\"", note.HTMLContent);
            Assert.Contains("story_fbid=800&amp;id=100", note.HTMLContent);
            Assert.Equal("http://www.facebook.com/permalink.php?story_fbid=10&id=100", posts[0].FacebookLink);
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            Graph.Read(container, "100/photos", alice, PostType.Photo);
            var photo = alice.Posts.Photos.TotalPosts.Single();
            Assert.Equal("http://www.facebook.com/photo.php?fbid=500", photo.FacebookLink);
            // A photo yields an empty header link.
            Assert.Equal(string.Empty, photo.AddHeaderLink());
            Assert.Equal("http://pics.example/beach.jpg", ((IPost)photo).Picture);
        }

        [Fact]
        public void DatesAreShiftedIntoTheLocalZone()
        {
            var post = Wall()[0];
            // Outside Graph.Localized, the localized date equals the stored 10:00. Inside it, the
            // test zone moves the date three hours to 13:00.
            Assert.Equal(new DateTime(2012, 5, 10, 10, 0, 0), post.CreatedOrUpdatedDateLocalized);

            Graph.Localized(() =>
            {
                Assert.Equal(new DateTime(2012, 5, 10, 13, 0, 0), post.CreatedOrUpdatedDateLocalized);
                Assert.Equal(new DateTime(2012, 5, 10, 13, 0, 0), ((AbstractPost)post).CreatedDateLocalized);
                // With no update time, the localized update date is DateTime(0), and
                // NewestCreatedOrUpdatedDate stays unshifted at 10:00.
                Assert.Equal(new DateTime(0), ((AbstractPost)post).UpdatedDateLocalized);
                Assert.Equal(new DateTime(2012, 5, 10, 10, 0, 0), post.NewestCreatedOrUpdatedDate);
            });
        }

        [Fact]
        public void MonitoringFollowsTheFlagAndTheDays()
        {
            var post = Wall()[0];
            post.SetMonitorStatus(false, 0);
            Assert.False(post.IsMonitored);

            // Three days of monitoring from a 2012 post have already run out, so the post is
            // monitored but no longer still monitored.
            post.SetMonitorStatus(true, 3);
            Assert.True(post.IsMonitored);
            Assert.False(post.IsStillMonitored);

            // While monitoring is on, a new day count is ignored and MonitoredDays stays 3. Only
            // switching monitoring off and on again applies the 100000 days.
            post.SetMonitorStatus(true, 100000);
            Assert.Equal(3, post.MonitoredDays);

            post.SetMonitorStatus(false, 0);
            post.SetMonitorStatus(true, 100000);
            Assert.True(post.IsStillMonitored);
        }
    }
}
