using System;
using System.Xml.Serialization;
using Facebook.Schema;

namespace FBReader.Core
{
    /// <summary>
    /// Class for serializing the news feed.
    /// </summary>
    [Serializable]
    public class StakeholderPostsContainer
    {
    }
}
