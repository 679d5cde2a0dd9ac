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

        static Graph()
        {
            Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", new Uri(Folder + "/").AbsoluteUri);
        }

        public static JsonArray Data(string path)
        {
            return (JsonArray)((JsonObject)MultiPurposeSingleton<FacebookClient>.UniqueInstance.Get(path))["data"];
        }
    }
}
