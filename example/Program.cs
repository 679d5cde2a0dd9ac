/*
 * Moves the working folder to a temporary folder, then drives one pass of the reader without any
 * window. The single shared FacebookClient fetches me/home, and ProcessPostsFromUser files the
 * entries into the container. That same container is then printed, searched and written to two
 * files, and a second container is rebuilt from those files.
 */
using System;
using System.IO;
using System.Linq;
using Facebook;
using FBReader.Core;
using FBReader.Util;

// Reads the news feed from the Graph address in FACEBOOK_GRAPH_URL into a database, shows it,
// searches it, saves it and loads it back.
class Program
{
    static void Main()
    {
        // Database.dat and RSS.dat below are relative names, so they are written and read in this
        // folder; CreateDirectory returns the folder when it already exists.
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FBReader.Example")).FullName;
        var settings = AppSettings.LoadSettings(false);
        var container = new DatabaseContainer();

        // The casts throw unless the answer is an object whose data member is an array.
        var home = (JsonObject)MultiPurposeSingleton<FacebookClient>.UniqueInstance.Get("me/home");
        bool newItems;
        container.ProcessPostsFromUser((JsonArray)home["data"], null, PostType.NewsFeed, SourceType.FromNewsFeed,
            true, settings.AppFaceBookSettings.IsPostIdentityContent, settings.AppFaceBookSettings.IsPostIdentityContentPages,
            settings.AppFaceBookSettings.DeleteOldPosts, false, out newItems);

        foreach (var holder in container.GetAllHolders())
        {
            Console.WriteLine("{0} ({1})", holder.Name, holder.IsPage ? "page" : "user");
            foreach (var post in holder.Posts.AllPosts)
                Console.WriteLine("  - " + post.Title);
        }

        // First() throws on an empty container, so this needs at least one holder that has at
        // least one post.
        Console.WriteLine(container.GetAllHolders().First().Posts.AllPosts.First().HTMLContent);

        foreach (var post in Search.PostsSearch.SearchInContainer(container, "concert"))
            Console.WriteLine("Found 'concert' in: " + post.Title);

        container.SerializeToBinaryFile("Database.dat", "RSS.dat");
        var loaded = DatabaseContainer.DeSerializeBinaryFile("Database.dat", "RSS.dat");
        // TotalAllPostsCount leaves hidden posts out, so this can be lower than the number printed
        // above.
        Console.WriteLine("Posts read back from {0}: {1}", Environment.CurrentDirectory,
            loaded.GetAllHolders().Sum(holder => holder.Posts.TotalAllPostsCount));
    }
}
