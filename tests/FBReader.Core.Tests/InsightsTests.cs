/*
 * Checks PageInsights, InsightStatisticalEntity, FacebookInsightsRefresher and PagesContainer
 * against the 123/insights answers. ProcessData merges a data series by its point keys. The async
 * refreshes report back through events, and the helpers wait on those events with a
 * ManualResetEventSlim for up to ten seconds. A PagesContainer is also written to and read from a
 * binary file inside a fresh WorkFolder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FBReader.Core.Insights;
using Xunit;

namespace FBReader.Core.Tests
{
    public class InsightsTests
    {
        /// <summary>
        /// Builds a page from 123/insights and returns its only series, which holds the single
        /// point 10.
        /// </summary>
        private static InsightStatisticalEntity PageFans()
        {
            var page = new PageInsights("Alice Page", "123");
            page.ProcessData(Graph.Data("123/insights"));
            return page.Data.Single();
        }

        [Fact]
        public void ASecondProcessDataAddsTheLaterPointAndKeepsTheFirst()
        {
            var page = new PageInsights("Alice Page", "123");
            page.ProcessData(Graph.Data("123/insights"));
            // The lifetime answer brings the 05-02 point (12), and the 05-01 point (10) from the
            // first read stays, so the series ends with two points in key order.
            page.ProcessData(Graph.Data("123/insights/page_fans/lifetime"));

            var entity = page.Data.Single();
            Assert.Equal("page_fans(lifetime)", entity.Name);
            Assert.Equal(new[] { "2012-05-01T07:00:00+0000", "2012-05-02T07:00:00+0000" }, entity.Data.Select(d => d.Key));
            Assert.Equal(new object[] { 10L, 12L }, entity.Data.Select(d => d.Value));
        }

        private static string Refresh(InsightStatisticalEntity entity)
        {
            // Graph.Use has to run before the refresh so that FACEBOOK_GRAPH_URL points at the
            // graph folder.
            Graph.Use();
            var container = new DatabaseContainer();
            // An access token is set on the container before the refresh is started.
            container.FBAutenticationData.AccessToken = "token";
            string outcome = null;
            var done = new ManualResetEventSlim();
            entity.OnsuccessfulRefresh += (s, e) => { outcome = "success"; done.Set(); };
            entity.OnRefreshFailure += (s, e) => { outcome = "failure: " + e.Message; done.Set(); };
            entity.RefreshDataAsyc(container);
            // If neither event fires within ten seconds the wait returns false and the test fails
            // instead of hanging.
            Assert.True(done.Wait(10000));
            return outcome;
        }

        [Fact]
        public void RefreshDataAsycReadsItsIdAndAddsTheNewPoint()
        {
            var entity = PageFans();
            // The refresh adds the point 12 beside the point 10 that PageFans read.
            Assert.Equal("success", Refresh(entity));
            Assert.Equal(new object[] { 10L, 12L }, entity.Data.Select(d => d.Value));
        }

        [Fact]
        public void RefreshDataAsycWithoutAnAnswerRaisesOnRefreshFailure()
        {
            // The test expects reading this id to fail, so OnRefreshFailure fires and no points
            // are added.
            var entity = new InsightStatisticalEntity("123/insights/missing/day", "missing(day)");
            Assert.StartsWith("failure", Refresh(entity));
            Assert.Empty(entity.Data);
        }
    
        private static string ReadInsights(string pageId, PageInsights page)
        {
            Graph.Use();
            var container = new DatabaseContainer();
            container.FBAutenticationData.AccessToken = "stored token";
            var refresher = new FacebookInsightsRefresher(container, new AppSettings());
            string outcome = null;
            var done = new ManualResetEventSlim();
            page.OnFinishedProcessing += (s, e) => { outcome = "processed"; done.Set(); };
            // The outcome records the type name of the error's inner exception, which lets the
            // missing page show up as DirectoryNotFoundException.
            refresher.OnRefreshFailure += (s, e) => { outcome = "failure: " + e.ErrorException.InnerException.GetType().Name; done.Set(); };
            // When pageId is null, null is passed as the path; the 123 test shows the page's own
            // id is then used.
            refresher.ReadInsightsAsyc(page, pageId == null ? null : pageId + "/insights/");
            Assert.True(done.Wait(10000));
            // After each read, the shared FacebookClient has to carry the token stored in the
            // container.
            Assert.Equal("stored token", FBReader.Util.MultiPurposeSingleton<global::Facebook.FacebookClient>.UniqueInstance.AccessToken);
            return outcome;
        }

        [Fact]
        public void ReadInsightsAsycWithAStoredTokenFillsThePage()
        {
            var page = new PageInsights("Alice Page", "123");
            Assert.Equal("processed", ReadInsights(null, page));
            Assert.Equal("page_fans(lifetime)", page.Data.Single().Name);
        }

        [Fact]
        public void ReadInsightsAsycWithoutAnAnswerRaisesOnRefreshFailure()
        {
            var page = new PageInsights("Nobody", "999");
            Assert.Equal("failure: DirectoryNotFoundException", ReadInsights("999", page));
            Assert.Empty(page.Data);
        }

        [Fact]
        public void PagesAreAddedOnceAndSurviveSaveAndLoad()
        {
            var pages = new PagesContainer();
            var alice = new PageInsights("Alice Page", "123");
            alice.ProcessData(Graph.Data("123/insights"));
            pages.AddPage(alice);
            // A second page with the same name and id is not added, but a new name with the same
            // id is, which gives two pages.
            pages.AddPage(new PageInsights("Alice Page", "123"));
            pages.AddPage(new PageInsights("Alice renamed", "123"));
            Assert.Equal(2, pages.Pages.Count);

            using (new WorkFolder())
            {
                // The relative file name lands in the WorkFolder, and the old working folder comes
                // back on dispose.
                pages.SerializeToBinaryFile("pages.dat");
                var loaded = PagesContainer.DeSerializeBinaryFile("pages.dat");
                Assert.Equal(new[] { "Alice Page", "Alice renamed" }, loaded.Pages.Select(p => p.PageName));
                Assert.Equal(10L, loaded.Pages[0].Data.Single().Data.Single().Value);
                // A loaded page can still merge new points, and its series can still be refreshed.
                loaded.Pages[0].ProcessData(Graph.Data("123/insights/page_fans/lifetime"));
                Assert.Equal(2, loaded.Pages[0].Data.Single().Data.Count);
                Assert.Equal("success", Refresh(loaded.Pages[0].Data.Single()));
            }
        }
    }
}
