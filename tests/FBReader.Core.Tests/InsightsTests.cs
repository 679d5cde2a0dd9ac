using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FBReader.Core.Insights;
using Xunit;

namespace FBReader.Core.Tests
{
    public class InsightsTests
    {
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
            page.ProcessData(Graph.Data("123/insights/page_fans/lifetime"));

            var entity = page.Data.Single();
            Assert.Equal("page_fans(lifetime)", entity.Name);
            Assert.Equal(new[] { "2012-05-01T07:00:00+0000", "2012-05-02T07:00:00+0000" }, entity.Data.Select(d => d.Key));
            Assert.Equal(new object[] { 10L, 12L }, entity.Data.Select(d => d.Value));
        }

        private static string Refresh(InsightStatisticalEntity entity)
        {
            Graph.Use();
            var container = new DatabaseContainer();
            container.FBAutenticationData.AccessToken = "token";
            string outcome = null;
            var done = new ManualResetEventSlim();
            entity.OnsuccessfulRefresh += (s, e) => { outcome = "success"; done.Set(); };
            entity.OnRefreshFailure += (s, e) => { outcome = "failure: " + e.Message; done.Set(); };
            entity.RefreshDataAsyc(container);
            Assert.True(done.Wait(10000));
            return outcome;
        }

        [Fact]
        public void RefreshDataAsycReadsItsIdAndAddsTheNewPoint()
        {
            var entity = PageFans();
            Assert.Equal("success", Refresh(entity));
            Assert.Equal(new object[] { 10L, 12L }, entity.Data.Select(d => d.Value));
        }

        [Fact]
        public void RefreshDataAsycWithoutAnAnswerRaisesOnRefreshFailure()
        {
            var entity = new InsightStatisticalEntity("123/insights/missing/day", "missing(day)");
            Assert.StartsWith("failure", Refresh(entity));
            Assert.Empty(entity.Data);
        }
    }
}
