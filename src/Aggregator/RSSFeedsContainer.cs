/*
 * Holds a list of feeds and gathers their cached items without downloading anything. It is saved
 * as one object with BinaryFormatter, so every feed added must be serializable too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aggregator.Core;
using FBReader.Util;

namespace Aggregator.Data
{
    [Serializable]
    public class RSSFeedsContainer
    {
        private readonly List<IRSSFeed> feeds = new List<IRSSFeed>();

        public int FeedsCount
        {
            get { return feeds.Count; }
        }

        public void AddFeed(IRSSFeed feed)
        {
            feeds.Add(feed);
        }

        public void DeleteFeed(IRSSFeed feed)
        {
            feeds.Remove(feed);
        }

        public List<IRSSFeed> GetFeeds()
        {
            // Returns the live list, so a caller that changes it changes the container.
            return feeds;
        }

        public IEnumerable<IRSSPost> GetAllFeedsPostsFromCache(bool onlyUnread)
        {
            // Disabled feeds are skipped here but not in GetAllFollowUpPosts; hidden items are
            // left out by the cache call's default.
            return feeds.Where(feed => !feed.Disabled).SelectMany(feed => feed.GetAllItemsFromCache(onlyUnread)).ToList();
        }

        public IEnumerable<IRSSPost> GetAllFollowUpPosts()
        {
            return feeds.SelectMany(feed => feed.GetAllItemsFromCache(false)).Where(itm => itm.FollowUp).ToList();
        }

        public void SerializeToBinaryFile(string fileName)
        {
            bool hasErrors;
            // hasErrors is dropped, so a failure is only reported through MessageShow.
            Utils.SerializeToBinaryFile(this, fileName, out hasErrors);
        }
    }
}
