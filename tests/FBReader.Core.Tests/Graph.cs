using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Facebook;
using FBReader.Util;
using Xunit;

// Tests set FACEBOOK_GRAPH_URL, the working folder and CoreShared.ApplicationSettings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FBReader.Core.Tests
{
    /// <summary>
    /// Points the Graph stand-in at the test folder graph/ and reads its answers.
    /// </summary>
    public static class Graph
    {
        public static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "graph");

        public static void Use()
        {
            Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", new Uri(Folder + "/").AbsoluteUri);
        }

        public static JsonArray Data(string path)
        {
            Use();
            return (JsonArray)((JsonObject)MultiPurposeSingleton<FacebookClient>.UniqueInstance.Get(path))["data"];
        }

        /// <summary>
        /// The file: URL of a feed under rss/.
        /// </summary>
        public static string Rss(string name)
        {
            return new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rss", name)).AbsoluteUri;
        }

        public static List<IPost> Read(DatabaseContainer container, string path, FacebookStakeholder holder, PostType type,
            bool byContent = false, bool deleteOld = false, bool force = false)
        {
            bool newItems;
            return container.ProcessPostsFromUser(Data(path), holder, type,
                holder == null ? SourceType.FromNewsFeed : SourceType.FromSpecificStakeHolder,
                true, byContent, byContent, deleteOld, force, out newItems);
        }

        /// <summary>
        /// A container with the news feed of me/home read into it: Alice (page 100) and Bob (user 200).
        /// </summary>
        public static DatabaseContainer NewsFeed()
        {
            var container = new DatabaseContainer();
            Read(container, "me/home", null, PostType.NewsFeed);
            return container;
        }

        public static FacebookStakeholder Holder(this DatabaseContainer container, string id)
        {
            return container.GetAllHolders().Single(h => h.ID == id);
        }

        /// <summary>
        /// A zone two hours east of UTC with a daylight rule, made the way Mono can read back.
        /// </summary>
        public static TimeZoneInfo Zone()
        {
            var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), new DateTime(2030, 12, 31), TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 5, DayOfWeek.Sunday),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 5, DayOfWeek.Sunday));
            return TimeZoneInfo.CreateCustomTimeZone("Test Zone", TimeSpan.FromHours(2), "Test Zone", "Test Standard", "Test Daylight", new[] { rule });
        }

        /// <summary>
        /// Runs the action with localization in the test zone, then clears the shared settings.
        /// </summary>
        public static void Localized(Action action)
        {
            CoreShared.ApplicationSettings = new AppSettings { EnableLocalization = true, LocalTimeZone = Zone() };
            try { action(); }
            finally { CoreShared.ApplicationSettings = null; }
        }
    }

    /// <summary>
    /// Answers the message boxes and the save dialog that a call shows, from a timer that fires
    /// while the modal form pumps messages.
    /// </summary>
    public static class Dialogs
    {
        private static void WhileOpen(Action action, Func<Form, bool> answer)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    if (answer(form)) return;
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
        }

        /// <summary>
        /// Closes each message box the action shows and returns their captions.
        /// </summary>
        public static List<string> Answer(Action action)
        {
            var captions = new List<string>();
            WhileOpen(action, form =>
            {
                if (form.GetType().Name != "MessageBoxForm") return false;
                captions.Add(form.Text);
                form.Close();
                return true;
            });
            return captions;
        }

        /// <summary>
        /// Answers the save dialog with the file name, and closes the message boxes after it.
        /// </summary>
        public static List<string> SaveAs(string fileName, Action action)
        {
            var captions = new List<string>();
            WhileOpen(action, form =>
            {
                if (form.GetType().Name == "MessageBoxForm")
                {
                    captions.Add(form.Text);
                    form.Close();
                    return true;
                }
                var controls = All(form).ToList();
                var label = controls.FirstOrDefault(c => c is Label && c.Text == "File name:");
                if (label == null) return false;
                controls.OfType<ComboBox>().First(c => c.Top == label.Top).Text = fileName;
                controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
                return true;
            });
            return captions;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var inner in All(child)) yield return inner;
            }
        }
    }

    /// <summary>
    /// Makes a new empty folder the working folder for the test, and restores the old one.
    /// </summary>
    public sealed class WorkFolder : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;
        public readonly string Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public WorkFolder()
        {
            Environment.CurrentDirectory = Path;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
        }
    }
}
