/*
 * Checks that DatabaseOperations.BackupUser writes one holder's posts to a file under Backups
 * named after the holder's ID. It also checks that the posts read back from that file have no
 * FromStakeHolder or ToStakeHolder objects but keep their sender names.
 */
using System.IO;
using System.Linq;
using FBReader.Util;
using Xunit;

namespace FBReader.Core.Tests
{
    public class BackupUserTests
    {
        [Fact]
        public void BackupUserWritesTheHolderPostsWithoutHolderLinks()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            var bob = container.Holder("200");
            // Every post of holder 100 is first pointed at both holders, so the null assertions
            // below show that BackupUser drops links that were really set.
            foreach (var post in alice.Posts.AllPosts)
            {
                post.FromStakeHolder = bob;
                post.ToStakeHolder = alice;
            }

            using (var folder = new WorkFolder())
            {
                DatabaseOperations.BackupUser(alice);

                string file = Directory.GetFiles(Path.Combine(folder.Path, "Backups"), "100-*.stk").Single();
                var posts = Utils.DeSerializeBinaryFile<FBPostsContainer>(file).AllPosts.ToList();
                Assert.Equal(new[] { "100_1", "100_2" }, posts.Select(p => p.ID).OrderBy(id => id));
                Assert.All(posts, p => Assert.Null(p.FromStakeHolder));
                Assert.All(posts, p => Assert.Null(p.ToStakeHolder));
                Assert.Equal(new[] { "Alice Page", "Bob User" }, posts.Select(p => p.FromStakeHolderName).OrderBy(n => n));
            }
        }
    }
}
