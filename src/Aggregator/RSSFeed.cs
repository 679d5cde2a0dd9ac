using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Aggregator.Core;
using FBReader.Util;

namespace Aggregator.Data
{
    /// <summary>
    /// An RSS 2.0 feed; the items read from it are kept in a cache that is saved with the feed.
    /// </summary>
    [Serializable]
    public class RSSFeed : IRSSFeed
    {
        private List<RSSPost> items = new List<RSSPost>();
        private readonly string encodingName;

        public string RSSName { get; set; }
        public string RSSUrl { get; set; }
        public bool Disabled { get; set; }
        public bool DontKeepHistory { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsPageFeed { get; set; }
        /// <summary>
        /// Kept as given; every caller passes 0.
        /// </summary>
        public int Number { get; set; }

        public int UnreadItemsCount
        {
            get { return items.Count(itm => !itm.Read && !itm.IgnoreThisPost); }
        }

        public int TotalItemsCount
        {
            get { return items.Count(itm => !itm.IgnoreThisPost); }
        }

        public RSSFeed(string url, bool isPrivate, bool isPageFeed, Encoding encoding, string name, int number)
        {
            RSSUrl = url;
            IsPrivate = isPrivate;
            IsPageFeed = isPageFeed;
            encodingName = encoding.WebName;
            RSSName = name;
            Number = number;
        }

        /// <summary>
        /// Reads the feed into the cache: a cached item (same guid, else same link) keeps its state,
        /// new ones are added, and with DontKeepHistory the items gone from the feed are dropped.
        /// A failure is reported unless suppressed, and the cache is returned.
        /// </summary>
        public IEnumerable<IRSSPost> GetAllItemsFromWeb(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            try
            {
                string text;
                using (var client = new WebClient { Encoding = Encoding.GetEncoding(encodingName) })
                    text = client.DownloadString(RSSUrl);

                var read = new List<RSSPost>();
                foreach (var item in XDocument.Parse(text).Descendants("channel").Elements("item"))
                {
                    var post = new RSSPost
                    {
                        Title = (string)item.Element("title") ?? string.Empty,
                        Link = (string)item.Element("link"),
                        Guid = (string)item.Element("guid"),
                        FeedName = RSSName,
                        AddedDate = DateTime.Now,
                        PlainTextPostContent = WebUtility.HtmlDecode(Regex.Replace((string)item.Element("description") ?? string.Empty, "<[^>]*>", string.Empty))
                    };
                    DateTime date = ((string)item.Element("pubDate")).ParseDate();
                    post.Date = date == DateTime.MinValue ? (DateTime?)null : date;

                    var cached = items.FirstOrDefault(itm => post.Guid != null ? itm.Guid == post.Guid : itm.Link == post.Link);
                    read.Add(cached ?? post);
                }

                items = DontKeepHistory ? read : items.Union(read).ToList();
            }
            catch (Exception ex)
            {
                MessageShow.ShowException(RSSName, ex, suppressErrorDisplay);
            }

            return GetAllItemsFromCache(onlyUnreadItems, showHiddenPosts);
        }

        public IEnumerable<IRSSPost> GetAllItemsFromCache(bool onlyUnreadItems, bool showHiddenPosts = false)
        {
            return items.Where(itm => (!onlyUnreadItems || !itm.Read) && (showHiddenPosts || !itm.IgnoreThisPost)).ToList<IRSSPost>();
        }
    }
}
