/*
 * Tests FacebookStakeholder: how a new holder fills itself from profile data prepared by Graph,
 * refresh rules per kind of content, two-way category membership, and loading saved posts from
 * disk. Category is a minimal ICategory whose add and remove calls also update the holder, so the
 * holder's and the category's lists stay matched whichever side starts. File tests run inside a
 * WorkFolder using block and use the relative primary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FBReader.Util;
using Xunit;

namespace FBReader.Core.Tests
{
    /// <summary>
    /// ICategory comes from the program that uses the library.
    /// </summary>
    [Serializable]
    public class Category : ICategory
    {
        public string CategoryName { get; set; }
        public int MinutesToUpdate { get; set; }
        /// <summary>
        /// Derived from the list on each read, so the count cannot drift from the members.
        /// </summary>
        public int StakeHoldersCount { get { return StakeHoldersInCategory.Count; } }
        public int ImageIndex { get; set; }
        public bool Undeletable { get; set; }
        /// <summary>
        /// Created once per instance; callers can change its contents but not replace it.
        /// </summary>
        public List<FacebookStakeholder> StakeHoldersInCategory { get; } = new List<FacebookStakeholder>();

        public void AddStakeHolder(FacebookStakeholder holder)
        {
            // The Contains check makes a repeated add harmless, and the call on the holder keeps
            // its BelongsToCategories in step whichever side began the add.
            if (!StakeHoldersInCategory.Contains(holder)) StakeHoldersInCategory.Add(holder);
            holder.AddToCategory(this);
        }

        public void RemoveStakeHolder(FacebookStakeholder holder)
        {
            // List.Remove does nothing when the holder is absent, yet the holder is still told so
            // its side is cleared.
            StakeHoldersInCategory.Remove(holder);
            holder.RemoveFromCategory(this);
        }
    }

    public class StakeholderTests
    {
        [Fact]
        public void ANewHolderReadsItsProfile()
        {
            Graph.Use();
            // The profile name replaces the given one (100 becomes Alice Page), and a null name
            // for 200 is filled in the same way.
            var page = new FacebookStakeholder("100", "given name");
            var user = new FacebookStakeholder("200", null);
            var app = new FacebookStakeholder("400", "quiz");

            Assert.Equal("Alice Page", page.Name);
            Assert.Equal(42L, page.FBLikes);
            // FBLink uses the profile's username where there is one and falls back to the bare id,
            // as for the app 400.
            Assert.Equal("http://www.facebook.com/alicepage", page.FBLink);
            Assert.True(page.IsPage && !page.IsUser && !page.IsApp);
            Assert.True(user.IsUser && !user.IsPage);
            Assert.Equal("Bob", user.FirstName);
            Assert.Equal("http://www.facebook.com/bob.user", user.FBLink);
            Assert.True(app.IsApp);
            Assert.Equal("http://www.facebook.com/400", app.FBLink);
            // No picture is loaded at construction, and filling from the profile leaves the holder
            // marked as changed.
            Assert.Null(page.SmallPicture);
            Assert.True(page.IsChanged);
        }

        [Fact]
        public void AHolderWithoutAProfileKeepsItsGivenName()
        {
            Graph.Use();
            var start = DateTime.Now;
            // With no profile for 999 the given name survives, the link falls back to the id, no
            // kind flag is set, and the failed read is logged as FileNotFoundException instead of
            // thrown.
            var holder = new FacebookStakeholder("999", "Nobody Known", null, false, true);

            Assert.Equal("Nobody Known", holder.Name);
            Assert.Equal("http://www.facebook.com/999", holder.FBLink);
            Assert.False(holder.IsPage || holder.IsUser || holder.IsApp);
            Assert.Contains(CoreShared.GetExceptions(start), e => e.Exception is FileNotFoundException);
        }

        [Fact]
        public void RefreshIsNeededOnlyForChosenKindsOnceTheLimitPassed()
        {
            var holder = new FacebookStakeholder("100", "Alice", null, true, true);
            // Every Refresh flag starts false, so no kind needs refreshing, while
            // RefreshLimitPassed starts true.
            Assert.False(holder.IsPhotosRefreshNeeded);
            Assert.True(holder.RefreshLimitPassed);

            holder.RefreshPhotos = holder.RefreshLikes = holder.RefreshStatuses = holder.RefreshWallFeed = holder.RefreshNotes = true;
            Assert.True(holder.IsPhotosRefreshNeeded && holder.IsLikesRefreshNeeded && holder.IsStatusesRefreshNeeded
                && holder.IsWallFeedRefreshNeeded && holder.IsNotesRefreshNeeded);

            // With a 60 minute limit, photos updated 10 minutes ago are within it and not needed,
            // likes updated 90 minutes ago are past it and needed.
            holder.LimitRefreshTime = true;
            holder.LimitRefreshTimeMinutes = 60;
            holder.LastPhotosUpdate = DateTime.Now.AddMinutes(-10);
            holder.LastLikesUpdate = DateTime.Now.AddMinutes(-90);
            Assert.False(holder.IsPhotosRefreshNeeded);
            Assert.True(holder.IsLikesRefreshNeeded);
            // LastRefreshTime follows the photos update, the latest set here, and 10 minutes is
            // under 60, so the limit has not passed.
            Assert.False(holder.RefreshLimitPassed);
            Assert.Equal(holder.LastPhotosUpdate, holder.LastRefreshTime);
        }

        [Fact]
        public void CategoriesKeepBothSidesInStep()
        {
            var holder = new FacebookStakeholder("100", "Alice", null, true, true);
            var friends = new Category { CategoryName = "Friends" };
            var work = new Category { CategoryName = "Work" };

            // The second add of friends is ignored and work, added from the category side, follows
            // it, so BelongsToCategories keeps insertion order without duplicates.
            holder.AddToCategory(friends);
            holder.AddToCategory(friends);
            work.AddStakeHolder(holder);
            Assert.Equal(new ICategory[] { friends, work }, holder.BelongsToCategories);
            Assert.Equal(1, friends.StakeHoldersCount);

            holder.RemoveFromCategory(friends);
            Assert.Equal(0, friends.StakeHoldersCount);

            // ClearCategories also takes the holder out of each category, so work's count drops to
            // zero.
            holder.ClearCategories();
            Assert.Empty(holder.BelongsToCategories);
            Assert.Equal(0, work.StakeHoldersCount);
        }

        [Fact]
        public void LoadFromDiskReadsThePostsFileAndReportsOnce()
        {
            var container = Graph.NewsFeed();
            var alice = container.Holder("100");
            using (new WorkFolder())
            {
                bool hasErrors;
                // Alice's feed posts are written to primary/100.stk, the file a new holder with id
                // 100 reads.
                alice.Posts.SerializeToBinaryFile(Path.Combine("primary", "100.stk"), out hasErrors);
                var holder = new FacebookStakeholder("100", "Alice", null, true, true);
                int loads = 0;
                holder.OnsuccessfullLoad += (s, e) => loads++;

                holder.LoadFromDisk();
                // Loading twice raises OnsuccessfullLoad once, as the count below shows.
                holder.LoadFromDisk();

                Assert.True(holder.IsLoaded);
                Assert.Equal(new[] { "100_1", "100_2" }, holder.Posts.NewsFeeds.TotalPosts.Select(p => p.ID));
                Assert.Equal(1, loads);
            }
        }

        [Fact]
        public void LoadFromDiskOfABrokenFileShowsAndReportsTheError()
        {
            using (new WorkFolder())
            {
                Directory.CreateDirectory("primary");
                // Plain text is not a valid posts file, so the read fails.
                File.WriteAllText(Path.Combine("primary", "100.stk"), "broken");
                var holder = new FacebookStakeholder("100", "Alice", null, true, true);
                HolderLoadArgs error = null;
                holder.OnLoadError += (s, e) => error = e;

                // The failure shows one dialog, hands the error to OnLoadError and leaves IsLoaded
                // false.
                var shown = Dialogs.Answer(() => holder.LoadFromDisk());

                Assert.Single(shown);
                Assert.NotNull(error.Error);
                Assert.False(holder.IsLoaded);
            }
        }
    }
}
