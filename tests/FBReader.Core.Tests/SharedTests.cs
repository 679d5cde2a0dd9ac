/*
 * Tests shared helpers. They cover the CoreShared exception log, which keeps each failure with its
 * command and time and splits aggregate exceptions, and language tag lookups. They also cover post
 * type display names, the order a sorter gives tree nodes that carry stakeholders, and the HTML
 * built for ads and direct links. Dialogs.Answer wraps calls that may show dialogs and yields one
 * entry per dialog, which the tests compare or count.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FBReader.Core.Tests
{
    public class SharedTests
    {
        [Fact]
        public void PageStatisticsReportsAFailedDownload()
        {
            // GetExceptions filters by time, so taking start before the call keeps entries logged
            // earlier by other tests out of the check.
            var start = DateTime.Now;
            // The page statistics download fails here, so the test expects both one dialog entry
            // and a logged exception, each tagged with the PageStatistics command.
            var shown = Dialogs.Answer(PageStatistics.GetPageStatistics);

            Assert.Equal(new[] { "PageStatistics" }, shown);
            Assert.Contains(CoreShared.GetExceptions(start), e => e.Command == "PageStatistics");
        }

        [Fact]
        public void ExceptionsAreLoggedWithAggregatesSplit()
        {
            var start = DateTime.Now;
            // An exception with an inner one is logged as a single entry, but an
            // AggregateException is split into one entry per inner exception: two calls give three
            // entries, in call order.
            CoreShared.AddException(new InvalidOperationException("outer", new ArgumentException("inner")), "first");
            CoreShared.AddException(new AggregateException(new TimeoutException("a"), new FormatException("b")), "second");

            // Filtering on the two commands ignores anything else logged in the same window.
            var logged = CoreShared.GetExceptions(start).Where(e => e.Command == "first" || e.Command == "second").ToList();
            Assert.Equal(new[] { typeof(InvalidOperationException), typeof(TimeoutException), typeof(FormatException) }, logged.Select(e => e.Exception.GetType()));
            // The entry text joins the messages of the exception and its inner one after "Errors:"
            // and ends with the command, here "outer inner" and "first".
            Assert.EndsWith(": Errors: outer inner. Command: first", logged[0].ToString());
            // A start a minute ahead matches nothing, which shows entries before start are
            // dropped.
            Assert.Empty(CoreShared.GetExceptions(DateTime.Now.AddMinutes(1)));
        }

        [Fact]
        public void LookupsGiveTagsNamesAndPostTypes()
        {
            var languages = new LanguagesCodes();

            Assert.Equal("de", languages.GetTranslationTag("German"));
            // An unknown language name gives an empty string rather than null or an exception.
            Assert.Equal(string.Empty, languages.GetTranslationTag("Klingon"));
            // FullName puts the native name in brackets after the English one.
            Assert.Equal("German (Deutsch)", languages.Languages.Single(l => l.Value == "de").FullName);
            Assert.Equal("Wall Feed", PostTypeEnumsDisplayForGUI.GetNiceNameOfPostType(PostType.WallFeed));
            Assert.Throws<NullReferenceException>(() => PostTypeEnumsDisplayForGUI.GetNiceNameOfPostType(PostType.Comment));
        }

        [Fact]
        public void TreeNodesSortByUnreadCountThenByName()
        {
            var container = Graph.NewsFeed();
            var carol = new FacebookStakeholder("300", "Carol", null, true, true);
            var anna = new FacebookStakeholder("301", "Anna", null, true, true);
            // Carol and Anna are built directly, while 100 and 200 come from the feed container;
            // each node carries its holder in Tag, which the sorter reads.
            var nodes = new[] { carol, container.Holder("200"), anna, container.Holder("100") }.Select(h => new TreeNode(h.Name) { Tag = h }).ToList();

            nodes.Sort(new StakeHolderNodeSorter());

            // The two feed holders sort ahead of Anna and Carol, and those two, tied on unread
            // count, fall back to alphabetical order.
            Assert.Equal(new[] { "Alice Page", "Bob User", "Anna", "Carol" }, nodes.Select(n => n.Text));
            // A node whose Tag holds no stakeholder makes Compare throw rather than place it.
            Assert.Throws<ArgumentException>(() => new StakeHolderNodeSorter().Compare(nodes[0], new TreeNode("no holder")));
        }

        [Fact]
        public void AdAndDirectLinkHtml()
        {
            Assert.StartsWith("<script type=\"text/javascript\">clicksor_enable_inter = true;", Shared.Clicksor);
            Assert.Contains("BidVertiser.dbm?pid=YOUR_BIDVERTISER_PID", Shared.BidVertizerAd);
            // The ad script takes the given width and height verbatim.
            Assert.Contains("ch_width = 300;ch_height = 250;", Shared.ChitikaAd(300, 250));
            // The frameset gives the first frame the remaining width and the second the given
            // pixels.
            Assert.StartsWith("<frameset cols=*,200><frame src=\"http://news.example/a\" name=\"top\">", Shared.openDirectLink("http://news.example/a", 200));
            // The URL is HTML-escaped, & becoming &amp; and quotes &quot;, so it stays inside the
            // src attribute.
            Assert.StartsWith("<frameset cols=*,200><frame src=\"http://news.example/a?x=1&amp;y=&quot;2&quot;\" name=\"top\">", Shared.openDirectLink("http://news.example/a?x=1&y=\"2\"", 200));
        }
    }
}
