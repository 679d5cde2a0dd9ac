using System;
using System.IO;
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
