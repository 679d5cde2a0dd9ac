/*
 * Static helpers that move stakeholder posts out of the in-memory database container and keep it
 * set up. Export writes a holder list to a file chosen in a save dialog. Archive saves each
 * holder's posts to a primary file and a timestamped backup, then can prune them by date.
 * CheckIfBackupIsNeeded tests the settings' thresholds, and DOAutomaticBackup writes a trimmed
 * copy of the container and can empty the live post lists. Both share Settings.DbSettings: the
 * backup stamps LastBackup, which the day-based check reads. BackupUser copies stakeholder ids,
 * names and links into each post's own fields before writing the posts.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using FBReader.Util;
using System.Windows.Forms;
using Aggregator.Data;
using FBReader.Core.Insights;

namespace FBReader.Core
{
    /// <summary>
    /// Holds no state of its own; every method works on the container, settings or holders passed
    /// in and changes them in place.
    /// </summary>
    public static class DatabaseOperations
    {


        /// <summary>
        /// Shows a modal save dialog limited to .dat files and returns the chosen path, or an empty
        /// string when the user cancels.
        /// </summary>
        private static string GetDBFileName()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Database file (.dat) |*.dat";
            dlg.Title = "Specify database File Name";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                return dlg.FileName;
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Same as the .dat dialog but for .lst files; Export takes the empty string it returns on
        /// cancel to mean nothing should be written.
        /// </summary>
        private static string GetListFileName()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Entities file (.lst) |*.lst";
            dlg.Title = "Specify File Name for entities export";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                return dlg.FileName;
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Writes only the holders list, not the container. Lists are reset only after a write
        /// without errors, and the success message appears only then.
        /// </summary>
        public static void Export(DatabaseContainer FaceBookContainer,
            AppSettings Settings, List<FacebookStakeholder> holders, bool DeletePostsAfterExport)
        {
            string fileName = GetListFileName();
            // A cancelled dialog gives an empty name, so the method returns without writing,
            // clearing or showing anything.
            if (!string.IsNullOrEmpty(fileName))
            {

                bool hasErrors;
                // When writing the file failed, the error has been shown and the posts are kept.
                holders.SerializeToBinaryFile(fileName, out hasErrors, false);
                if (hasErrors)
                    return;

                // ResetLists acts on the passed holder objects, so the caller's holders come back
                // emptied.
                if (DeletePostsAfterExport)
                {
                    foreach (FacebookStakeholder holder in holders)
                    {
                        holder.ResetLists();
                    }
                }
                MessageShow.ShowMessage(
                    "DatabaseOperations",
                    "Operation completed Successfully",
                    "List was saved",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
        }

        /// <summary>
        /// For each holder, SaveHolderPosts writes the posts and reports progress through callback.
        /// Each holder's hasErrors decides pruning for that holder alone. finishedCallBack runs
        /// once after the loop, whether or not some saves failed.
        /// </summary>
        public static void Archive(List<FacebookStakeholder> holders,
            DateTime cutOffDate, bool deletePostsAfterExport, Action<string> callback, Action finishedCallBack)
        {
            bool hasErrors;

            // One comparer instance is shared by every holder's save.
            PostIDContentComparer comparer = new PostIDContentComparer();
            foreach (var holder in holders)
            {
                // The stamp is taken per holder, so holders in one run can get different stamps.
                // Holder ID "abc" gives "abc-" plus fourteen digits plus ".stk". Both paths depend
                // on the current working directory.
                string timeStamp = DateTime.Now.ToString("-yyyyMMddHHmmss");
                string holderPath = Path.Combine(Environment.CurrentDirectory, "primary", holder.ID + ".stk");
                string backupFileName =
                   Path.Combine(Environment.CurrentDirectory, "Backups", string.Format("{0}{1}.stk", holder.ID, timeStamp));

                // Posts are saved before any removal below, so with the flag set, the backup file
                // still holds the posts that are about to be cleared; a failed save removes none.
                DatabaseContainer.SaveHolderPosts(holder, holderPath, backupFileName, out hasErrors, comparer, callback);

                if (deletePostsAfterExport && !hasErrors)
                {
                    // The cutoff is inclusive: a post whose CreatedOrUpdatedDateLocalized equals
                    // cutOffDate is removed, and only later posts stay.
                    holder.Posts.WallFeeds.TotalPosts.RemoveAll(itm=>itm.CreatedOrUpdatedDateLocalized<=cutOffDate);
                    holder.Posts.Statuses.TotalPosts.RemoveAll(itm => itm.CreatedOrUpdatedDateLocalized <= cutOffDate);
                    holder.Posts.Photos.TotalPosts.RemoveAll(itm => itm.CreatedOrUpdatedDateLocalized <= cutOffDate);
                    holder.Posts.Notes.TotalPosts.RemoveAll(itm => itm.CreatedOrUpdatedDateLocalized <= cutOffDate);
                    holder.Posts.NewsFeeds.TotalPosts.RemoveAll(itm => itm.CreatedOrUpdatedDateLocalized <= cutOffDate);
                    holder.Posts.Likes.TotalPosts.RemoveAll(itm => itm.CreatedOrUpdatedDateLocalized <= cutOffDate);
                    // Set only when pruning ran, so a holder whose save failed or a run without
                    // the flag keeps its IsChanged value.
                    holder.IsChanged = true;
                }
            }


            if (finishedCallBack != null)
            {
                finishedCallBack();
            }
        }

        /// <summary>
        /// Works in the opposite direction from Archive and keys on AddedDate. Posts added after
        /// cutOffDate are dropped from every holder, and those added at or before it are kept.
        /// </summary>
        private static void RemovePostsFromcurrentDB(DatabaseContainer FaceBookContainer, DateTime cutOffDate)
        {
            var holders = FaceBookContainer.GetAllHolders();
            foreach (var holder in holders)
            {
                holder.Posts.WallFeeds.TotalPosts.RemoveAll(itm => itm.AddedDate>cutOffDate);
                holder.Posts.Statuses.TotalPosts.RemoveAll(itm => itm.AddedDate > cutOffDate);
                holder.Posts.Photos.TotalPosts.RemoveAll(itm => itm.AddedDate > cutOffDate);
                holder.Posts.Notes.TotalPosts.RemoveAll(itm => itm.AddedDate > cutOffDate);
                holder.Posts.NewsFeeds.TotalPosts.RemoveAll(itm => itm.AddedDate > cutOffDate);
                holder.Posts.Likes.TotalPosts.RemoveAll(itm => itm.AddedDate > cutOffDate);
            }
        }

        /// <summary>
        /// Returns false when the database file does not exist; otherwise any one of three criteria
        /// is enough, each applying only if its enabling bool is set.
        /// </summary>
        public static bool CheckIfBackupIsNeeded(DatabaseContainer FaceBookContainer, AppSettings Settings)
        {

            if (!File.Exists(Settings.AppFaceBookSettings.FileName))
            {
                return false;
            }

            // Integer division truncates to whole megabytes: 1,572,864 bytes gives 1536 KB and
            // then 1 MB, and any file under 1 MB counts as 0.
            long filesize = new FileInfo(Settings.AppFaceBookSettings.FileName).Length / 1024 / 1024;
            var totalPosts = FaceBookContainer.GetAllHolders().Sum(itm => itm.Posts.TotalAllPostsCount);

            // With BackupDays set, BackupDaysValue 7 and LastBackup eight days ago, LastBackup
            // plus 7 days lies one day in the past, so the check is true.
            return (Settings.DbSettings.BackupDays && Settings.DbSettings.LastBackup.AddDays(Settings.DbSettings.BackupDaysValue) <= DateTime.Now)
                       || (Settings.DbSettings.BackupFileSize && filesize >= Settings.DbSettings.BackupFileSizeValue)
                     || (Settings.DbSettings.BackupPostCount && totalPosts >= Settings.DbSettings.BackupPostCountValue);

        }

        /// <summary>
        /// Works on a clone, replacing the authentication data, feeds, pages and notification link
        /// before writing. Returns true only when the write and any pruning complete, and false
        /// with the error shown otherwise.
        /// </summary>
        public static bool DOAutomaticBackup(DatabaseContainer FaceBookContainer, AppSettings Settings)
        {
            DatabaseContainer backupContainer = FaceBookContainer.Clone<DatabaseContainer>();
            backupContainer.FBAutenticationData = null;
            backupContainer.FeedsContainer = new RSSFeedsContainer();
            backupContainer.pagesContainer = new PagesContainer();
            backupContainer.SetNotificationLink(string.Empty, false);

            // Components are not zero-padded: hour 9, minute 5, second 3 end the name with
            // "9-5-3.dat". The "backups" folder is relative to the working directory.
            string fileName = string.Format("backup {0}-{1}-{2}-{3}-{4}-{5}.dat", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            string file = Path.Combine("backups", fileName);
            if (!string.IsNullOrEmpty(file))
            {
                try
                {
                    backupContainer.SerializeToBinaryFile(file, string.Empty, null);
                    // Stamped only after the write returned, which restarts the day criterion in
                    // CheckIfBackupIsNeeded.
                    Settings.DbSettings.LastBackup = DateTime.Now;
                    int postsToKeep = 0;
                    if (Settings.DbSettings.DeletePostsAfterBackup)
                    {
                        // Pruning acts on the live FaceBookContainer rather than backupContainer,
                        // which has already been written with all posts.
                        var allholders = FaceBookContainer.GetAllHolders();
                        foreach (var holder in allholders)
                        {
                            // postsToKeep is 0, so each RemoveRange takes the whole count and
                            // empties every post list of every holder in the live container;
                            // Math.Max keeps the count from going negative if postsToKeep is
                            // raised above a list's size.
                            holder.Posts.WallFeeds.TotalPosts.RemoveRange(0, Math.Max(0, holder.Posts.WallFeeds.TotalPostsCount - postsToKeep));
                            holder.Posts.Statuses.TotalPosts.RemoveRange(0, Math.Max(0, holder.Posts.Statuses.TotalPostsCount - postsToKeep));
                            holder.Posts.Photos.TotalPosts.RemoveRange(0, Math.Max(0, holder.Posts.Photos.TotalPostsCount - postsToKeep));
                            holder.Posts.Notes.TotalPosts.RemoveRange(0, Math.Max(0, holder.Posts.Notes.TotalPostsCount - postsToKeep));
                            holder.Posts.NewsFeeds.TotalPosts.RemoveRange(0, Math.Max(0, holder.Posts.NewsFeeds.TotalPostsCount - postsToKeep));
                            holder.Posts.Likes.TotalPosts.RemoveRange(0, Math.Max(0, holder.Posts.Likes.TotalPostsCount - postsToKeep));
                        }
                    }

                    MessageShow.ShowMessage(
                       "DatabaseOperations",
                       "Backup Operation completed Successfully",
                       "Database saved",
                       MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
                catch (Exception exc)
                {
                    // Any exception from the write or the pruning is shown and turns into false.
                    // When it comes after the write, LastBackup has already been updated.
                    MessageShow.ShowException(
                        "DatabaseOperations",
                        exc, false);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Fills missing parts of settings and container and applies one-time flags. The favorites
        /// defaults are set before the version check, so a first upgrade copies true values onto
        /// every favorite holder.
        /// </summary>
        public static void DBandSettingsInitialization(DatabaseContainer facebookContainer, AppSettings settings, string version)
        {
            if (settings.NotifyFields == null)
            {
                settings.NotifyFields = new AppSettings.NotifyItems();
            }

            if (facebookContainer.FeedsContainer == null)
            {
                facebookContainer.FeedsContainer = new RSSFeedsContainer();
            }

            if (!settings.IsFavoritesBoolInitialized)
            {
                settings.AppFaceBookSettings.FavoriteRefreshLikes = true;
                settings.AppFaceBookSettings.FavoriteRefreshNotes = true;
                settings.AppFaceBookSettings.FavoriteRefreshPhotos = true;
                settings.AppFaceBookSettings.FavoriteRefreshStatuses = true;
                settings.AppFaceBookSettings.FavoriteRefreshWall = true;
                settings.IsFavoritesBoolInitialized = true;
            }

            if (facebookContainer.Notifications != null)
            {
                // Applied on every call, so the notifications feed name and its no-history flag
                // are restored each time.
                facebookContainer.Notifications.RSSName = "My Notifications";
                facebookContainer.Notifications.DontKeepHistory = true;
            }

            // One-time step guarded by IsInboxSetforOneDisplay: every inbox item and each of its
            // conversation entries is flagged as already displayed.
            if (!settings.IsInboxSetforOneDisplay)
            {
                settings.IsInboxSetforOneDisplay = true;
                var inboxitems = facebookContainer.GetInboxItems(false);
                foreach (var mailpost in inboxitems)
                {
                    mailpost.DisplayedInSystemNotification = true;
                    foreach (var conversationItem in mailpost.Conversation)
                    {
                        conversationItem.DisplayedInSystemNotification = true;
                    }
                }
            }

            if (string.IsNullOrEmpty(facebookContainer.DBVersion))
            {
                //this is an upgrade from earlir DB format.
                var favorites = facebookContainer.GetAllHolders().Where(itm=>itm.IsFavorite);
                foreach (var fav in favorites)
                {
                    fav.RefreshLikes = settings.AppFaceBookSettings.FavoriteRefreshLikes;
                    fav.RefreshStatuses = settings.AppFaceBookSettings.FavoriteRefreshStatuses;
                    fav.RefreshNotes = settings.AppFaceBookSettings.FavoriteRefreshNotes;
                    fav.RefreshPhotos = settings.AppFaceBookSettings.FavoriteRefreshPhotos;
                    fav.RefreshWallFeed = settings.AppFaceBookSettings.FavoriteRefreshWall;
                }

                facebookContainer.DBVersion = version;
            }

            if (!facebookContainer.DBVersion.Equals(version))
            {
            }

            // Runs on every call, so the container always ends holding the given version whatever
            // it held before.
            facebookContainer.DBVersion = version;





        }



        /// <summary>
        /// Recurses into comments first, then fills each empty id, name or link field from the
        /// referenced stakeholder and drops both references. Every post and comment must be an
        /// AbstractPost, or the casts throw. A post whose Belongsto is not this holder raises a
        /// plain Exception after its fields are already changed.
        /// </summary>
        static void updatepost(FacebookStakeholder stakeHolder, IPost p)
        {

            foreach (CommentPost comment in p.Comments)
            {
                updatepost(stakeHolder, comment);
            }

            if (string.IsNullOrEmpty(p.ToStakeholderID) && p.ToStakeHolder != null) p.ToStakeholderID = p.ToStakeHolder.FBID;
            if (string.IsNullOrEmpty(((AbstractPost)p).ToStakeHolderLink) && p.ToStakeHolder != null) ((AbstractPost)p).ToStakeHolderLink = p.ToStakeHolder.FBLink;
            if (string.IsNullOrEmpty(p.ToStakeHolderName) && p.ToStakeHolder != null) p.ToStakeHolderName = p.ToStakeHolder.Name;
            // Falls back to the owning holder's name when the target id, possibly just copied
            // above, equals the holder's FBID.
            if (string.IsNullOrEmpty(p.ToStakeHolderName) && stakeHolder.FBID.Equals(p.ToStakeholderID)) p.ToStakeHolderName = stakeHolder.Name;


            if (string.IsNullOrEmpty(p.FromStakeHolderName) && p.FromStakeHolder != null) p.FromStakeHolderName = p.FromStakeHolder.Name;
            if (string.IsNullOrEmpty(p.FromStakeholderID) && p.FromStakeHolder != null) p.FromStakeholderID = p.FromStakeHolder.FBID;
            if (string.IsNullOrEmpty(((AbstractPost)p).FromStakeHolderLink) && p.FromStakeHolder != null) ((AbstractPost)p).FromStakeHolderLink = p.FromStakeHolder.FBLink;

            // After this the post keeps only the string copies of its endpoints, not the
            // stakeholder objects.
            p.FromStakeHolder = null;
            p.ToStakeHolder = null;
            if (p.Belongsto != stakeHolder) throw new Exception();
        }

        /// <summary>
        /// Clears the stakeholder references on all posts in memory before saving, so the change
        /// remains after the backup. The file goes to Backups as the holder ID plus a
        /// "-yyyyMMddHHmmss" stamp.
        /// </summary>
        public static void BackupUser(FacebookStakeholder stakeHolder)
        {
            foreach (IPost post in stakeHolder.Posts.AllPosts)
            {
                updatepost(stakeHolder, post);
            }

            bool hasErrors;
            string timeStamp = DateTime.Now.ToString("-yyyyMMddHHmmss");
            string backupFileName =
               Path.Combine(Environment.CurrentDirectory, "Backups", string.Format("{0}{1}.stk", stakeHolder.ID, timeStamp));
            Utils.SerializeToBinaryFile(stakeHolder.Posts, backupFileName, out hasErrors);
        }
    }
}
