/*
 * Checks AppSettings: its defaults, the two-minute floor on refresh intervals, saving and loading
 * in a fresh WorkFolder, where the per-user files sit, and the fallback to defaults when the file
 * can't be read. LoadSettings also installs the result as CoreShared.ApplicationSettings, so each
 * test that loads resets it to null in a finally block. The assembly runs its tests one at a time
 * because that value and the working folder are shared.
 */
using System;
using System.IO;
using Xunit;

namespace FBReader.Core.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsWithADaylightZoneSurviveSaveAndLoad()
        {
            using (new WorkFolder())
            {
                try
                {
                    // The zone is two hours east of UTC with a one-hour daylight rule from the
                    // last Sunday of March to the last Sunday of October, so a reloaded zone that
                    // kept its rules gives +3 on 1 July.
                    var settings = new AppSettings { EnableLocalization = true, LocalTimeZone = Graph.Zone(), LocalTimeZoneIndex = 3 };
                    settings.AppFaceBookSettings.IntervalMinutes = 30;
                    AppSettings.SaveSettings(settings);

                    // LoadSettings is expected to read back what SaveSettings wrote and install it
                    // as CoreShared.ApplicationSettings.
                    var loaded = AppSettings.LoadSettings(false);

                    Assert.Same(loaded, CoreShared.ApplicationSettings);
                    Assert.True(loaded.EnableLocalization);
                    Assert.Equal(3, loaded.LocalTimeZoneIndex);
                    Assert.Equal(30, loaded.AppFaceBookSettings.IntervalMinutes);
                    // HasSameRules compares the base offset and the adjustment rules, not the zone
                    // names.
                    Assert.True(Graph.Zone().HasSameRules(loaded.LocalTimeZone));
                    Assert.Equal(TimeSpan.FromHours(3), loaded.LocalTimeZone.GetUtcOffset(new DateTime(2012, 7, 1, 12, 0, 0, DateTimeKind.Utc)));
                }
                finally { CoreShared.ApplicationSettings = null; }
            }
        }

        [Fact]
        public void PerUserSettingsWithoutAFileStayPerUserBesideTheirFeedsFile()
        {
            try
            {
                // The test expects no per-user settings file to exist here, and the loaded
                // settings still report the PerUser location.
                var settings = AppSettings.LoadSettings(true, true);

                Assert.Equal(AppSettings.FileLocations.PerUser, settings.Location);
                // For the per-user location the RSS feeds file is expected to sit beside the
                // settings file, its path differing only in settings.dat becoming RSS Feeds.dat.
                Assert.Equal(settings.SettingsFilePath.Replace("settings.dat", "RSS Feeds.dat"), new AppSettings.RSSSettings(AppSettings.FileLocations.PerUser).FileName);
            }
            finally { CoreShared.ApplicationSettings = null; }
        }

        [Fact]
        public void ConstructorSetsDefaultsAndColumnSets()
        {
            var settings = new AppSettings();

            Assert.Equal(-1, settings.LocalTimeZoneIndex);
            Assert.Equal(15, settings.AppFaceBookSettings.IntervalMinutes);
            Assert.Equal(500, settings.AppFaceBookSettings.MaximumNewFeedPostsReadingInRefresh);
            Assert.Equal(8000, settings.DbSettings.BackupPostCountValue);
            var columns = settings.AppGUISettings;
            // The nine post columns are compared in order, not just as a set.
            Assert.Equal(new[] { "Belongsto", "Read", "FromStakeHolder.Name", "Created", "FollowUp", "AddedDate", "CreatedOrUpdatedDate", "CreatedOrUpdatedDateLocalized", "Title" },
                columns.PostColumnsVisibleStatus.Keys);
            Assert.Contains("UnreadCommentsCount", columns.MonitorColumnsVisibleStatus.Keys);
            Assert.Equal(new[] { "From", "CustomParticipants", "Message", "Update", "TotalUnread" }, columns.InboxColumnsVisibleStatus.Keys);
            // The RSS and notification column sets have the same keys but are separate
            // dictionaries, so changing one leaves the other alone.
            Assert.Equal(columns.RSSColumnsVisibleStatus.Keys, columns.NotificationsColumnsVisibleStatus.Keys);
            Assert.NotSame(columns.RSSColumnsVisibleStatus, columns.NotificationsColumnsVisibleStatus);
        }

        [Fact]
        public void IntervalsAreClampedToTwoMinutes()
        {
            var settings = new AppSettings();
            // Zero, one and a negative value all come back as 2 from each interval setter tested.
            settings.AppFaceBookSettings.IntervalMinutes = 0;
            settings.AppFaceBookSettings.IntervalMinutesInbox = 1;
            settings.AppFaceBookSettings.IntervalMinutesNotifications = -5;
            settings.AppRSSSetings.IntervalMinutes = 1;

            Assert.Equal(2, settings.AppFaceBookSettings.IntervalMinutes);
            Assert.Equal(2, settings.AppFaceBookSettings.IntervalMinutesInbox);
            Assert.Equal(2, settings.AppFaceBookSettings.IntervalMinutesNotifications);
            Assert.Equal(2, settings.AppRSSSetings.IntervalMinutes);
        }

        [Fact]
        public void AnUnreadableSettingsFileGivesDefaultsAndIsLogged()
        {
            using (new WorkFolder())
            {
                try
                {
                    // Plain text where XML is expected makes the load fail.
                    File.WriteAllText("settings.dat", "not xml");
                    // The time is taken before loading so that GetExceptions(start) picks up only
                    // exceptions logged from here on.
                    var start = DateTime.Now;

                    var loaded = AppSettings.LoadSettings(false, true);

                    // The failed load still returns settings, with the default index of -1.
                    Assert.Equal(-1, loaded.LocalTimeZoneIndex);
                    Assert.Contains(CoreShared.GetExceptions(start), e => e.Command == "AppSettingsLoader");
                }
                finally { CoreShared.ApplicationSettings = null; }
            }
        }
    }
}
