using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Facebook;
using FBReader.Util;
using Image = System.Drawing.Image;

namespace FBReader.Core
{
    [Serializable]
    public class StakeHolder
    {
        private string createdname;
        private Image stakeHolderPicture;
        private Image stakeHolderSmallPicture;
        private DateTime stakeHolderSmallPictureRead;
        
        public string FBName
        {
            get
            {
                return Columns.ContainsKey("name") ? Columns["name"].ToString() : String.Empty;
            }
        }

        public string FBLink
        {
            get
            {
                return Columns.ContainsKey("link") ? Columns["link"].ToString() : String.Empty;
            }
        }

        public string FBPicture
        {
            get { return Columns.ContainsKey("picture") ? Columns["picture"].ToString() : String.Empty; }
        }

        public string FBUserName
        {
            get { return Columns.ContainsKey("username") ? Columns["username"].ToString() : String.Empty; }
        }

        public string FBWebsite
        {
            get { return Columns.ContainsKey("website") ? Columns["website"].ToString() : String.Empty; }
        }

        public string FBID
        {
            get { return Columns.ContainsKey("id") ? Columns["id"].ToString() : String.Empty; }
        }

        public long FBLikes
        {
            get
            {
                // Unboxes to long directly, so a "likes" value held as any other boxed type throws
                // InvalidCastException.
                return Columns.ContainsKey("likes") ? (long) Columns["likes"] : 0;
            }
        }

        public string FaceBookCategory { get; protected set; }

        public string NameWithLink
        {
            // The link is built from ID, not from FBID, while the label comes from Name.
            get { return HTMLElements.AddLink(Name, string.Format("http://www.facebook.com/{0}?sk=wall", ID), null); }
        }

        public DateTime AddedDate { get; set; }
        public DateTime LastUpdateDate { get; set; }

        /// <summary>
        /// FBName from Columns wins over the name passed at creation. Never null.
        /// </summary>
        public string Name
        {
           get
           {
               string retval;
              if(!String.IsNullOrEmpty(FBName))retval =   FBName;
              else retval = createdname ?? String.Empty;
              return retval;
           }
        }

        public string ID { get; protected set; }
        public Dictionary<string, object> Columns { get; protected set; }
        public List<ICategory> BelongsToCategories { get; protected set; }

        #region State
        public bool IsFavorite { get; set; }
        public bool Disabled { get; set; }
        #endregion

        #region Items

        public Image Picture
        {
            get
            {
                return stakeHolderPicture;
            }
            set
            {
                stakeHolderPicture = value;
            }
        }

        public Image SmallPicture
        {
            get
            {
                return stakeHolderSmallPicture;
            }
            set
            {
                stakeHolderSmallPicture = value;
                // The read time is stamped on every assignment, including null.
                stakeHolderSmallPictureRead = DateTime.Now;
            }
        }
        #endregion

        #region Refresh


        public bool RefreshWallFeed { get; set; }
        public bool RefreshPhotos { get; set; }
        public bool RefreshStatuses { get; set; }
        public bool RefreshLikes { get; set; }
        public bool RefreshNotes { get; set; }
        public bool LimitRefreshTime { get; set; }
        public UInt64 LimitRefreshTimeMinutes { get; set; }
        public int LimitTimeIndex { get; set; }

        public DateTime LastRefreshTime
        {
            get
            {
                return GetRefreshTime();
            }
        }

        public bool RefreshLimitPassed
        {
            get
            {
                return IsGeneralRefreshLimitPassed();
            }
        }

        public bool IsPhotosRefreshNeeded
        {
            get { return IsPhotosRefreshLimitPassed(); }
        }

        public bool IsStatusesRefreshNeeded
        {
            get { return IsStatusesRefreshLimitPassed(); }
        }

        public bool IsLikesRefreshNeeded
        {
            get { return IsLikesRefreshLimitPassed(); }
        }

        public bool IsWallFeedRefreshNeeded
        {
            get { return IsWallFeedRefreshLimitPassed(); }
        }

        public bool IsNotesRefreshNeeded
        {
            get { return IsNotesRefreshLimitPassed(); }
        }

        public bool IsFriend { get; set; }
        #endregion

        #region Posts
        /// <summary>
        /// Built with the default comparer, so a post is dropped only when it is the same object or
        /// equal by its own Equals. News and wall posts are merged first with
        /// PostIDContentComparer. Throws if any of the five lists is null, unlike the per-kind
        /// counts, which return 0.
        /// </summary>
        public IEnumerable<IPost> AllPosts
        {
            get
            {
                return
                    new
                        List<IPost>(
                            NewsAndWallFeeds.Union(Statuses).Union(Likes).Union(Photos).Union(Notes));
            }
        }

        public IEnumerable<IPost> UnreadAllPosts
        {
            get
            {
                return AllPosts.Where(itm => !itm.Read ); 
            }
        }

        public IEnumerable<IPost> ReadAllPosts
        {
            get
            {
                return AllPosts.Where(itm => itm.Read);
            }
        }

        #region Count
        public int UnreadAllPostsCount
        { 
            get
            {
                // Hidden posts are left out of every count, but the Unread and Read lists still
                // include them.
                return AllPosts.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadAllPostsCount
        {
            get
            {
                return AllPosts.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalAllPostsCount
        {
            get
            {
                return AllPosts.Count(post => !post.IsHidden);
            }
        }

        #endregion
        #endregion

        #region NewsFeeds
        public List<IPost> NewsFeeds { get; protected set; }

        public IEnumerable<IPost> UnreadNewsFeedsPosts
        {
            get { return NewsFeeds.Where(itm => !itm.Read); }
        }

        public IEnumerable<IPost> ReadNewsFeedsPosts
        {
            get { return NewsFeeds.Where(itm => itm.Read); }
        }

        #region Count
        public int UnreadNewsFeedsPostsCount
        {
            get
            {
                // Counts return 0 for a null list, while the Unread and Read lists throw on one.
                return NewsFeeds==null?0:NewsFeeds.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadNewsFeedsPostsCount
        {
            get
            {
                return NewsFeeds==null?0:NewsFeeds.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalNewsFeedsPostsCount
        {
            get
            {
                return NewsFeeds == null ? 0 : NewsFeeds.Count(post => !post.IsHidden);
            }
        }
        #endregion

        public DateTime LastNewsFeedsUpdate { get; set; }
        #endregion NewsFeeds

        #region Notes
        public List<IPost> Notes { get; protected set; }

        public IEnumerable<IPost> UnreadNotes => Notes.Where(itm => !itm.Read);

        public IEnumerable<IPost> ReadNotes => Notes.Where(itm => itm.Read);

        #region Count
        public int UnreadNotesCount
        {
            get
            {
                return Notes == null ? 0 : Notes.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadNotesCount
        {
            get
            {
                return Notes == null ? 0 : Notes.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalNotesCount
        {
            get
            {
                return Notes == null ? 0 : Notes.Count(post => !post.IsHidden);
            }
        }
        #endregion

        public DateTime LastNotesUpdate { get; set; }
        #endregion

        #region WallFeed
        public List<IPost> WallFeeds { get; protected set; }

        public IEnumerable<IPost> UnreadWallFeedsPosts
        {
            get { return WallFeeds.Where(itm => !itm.Read); }
        }

        public IEnumerable<IPost> ReadWallFeedsPosts
        {
            get { return WallFeeds.Where(itm => itm.Read); }
        }

        #region Count
        public int UnreadWallFeedsPostsCount
        {
            get
            {
                return WallFeeds == null ? 0 : WallFeeds.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadWallFeedsPostsCount
        {
            get
            {
                return WallFeeds == null ? 0 : WallFeeds.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalWallFeedsPostsCount
        {
            get
            {
                return WallFeeds == null ? 0 : WallFeeds.Count(post => !post.IsHidden);
            }
        }
        #endregion

        public DateTime LastWallFeedsUpdate { get; set; }
        #endregion

        #region NewsAndWallFeeds

        /// <summary>
        /// Wall posts come first and news posts equal to one of them under PostIDContentComparer
        /// are dropped, so a post in both lists is counted once. Throws if either list is null.
        /// </summary>
        public List<IPost> NewsAndWallFeeds
        {
            get
            {
                PostIDContentComparer distinctpost = new PostIDContentComparer();
               return new List<IPost>(WallFeeds.Union(NewsFeeds, distinctpost));
            }
        }

        public IEnumerable<IPost> UnreadNewsAndWallFeedsPosts
        {
            get { return NewsAndWallFeeds.Where(itm => !itm.Read); }
        }

        public IEnumerable<IPost> ReadNewsAndWallFeedsPosts
        {
            get { return NewsAndWallFeeds.Where(itm => itm.Read); }
        }

        #region Count
        public int UnreadNewsAndWallFeedsPostsCount
        {
            get
            {
                return NewsAndWallFeeds.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadNewsAndWallFeedsPostsCount
        {
            get
            {
                return NewsAndWallFeeds.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalNewsAndWallFeedsPostsCount
        {
            get
            {
                return NewsAndWallFeeds.Count(post => !post.IsHidden);
            }
        }
        #endregion

        #endregion NewsAndWallFeeds

        #region Likes
        public List<IPost> Likes { get; protected set; }

        public IEnumerable<IPost> UnreadLikesPosts
        {
            get { return Likes.Where(itm => !itm.Read); }
        }

        public IEnumerable<IPost> ReadLikesPosts
        {
            get { return Likes.Where(itm => itm.Read); }
        }

        #region Count
        public int UnreadLikesPostsCount
        {
            get
            {
                return Likes == null ? 0 : Likes.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadLikesPostsCount
        {
            get
            {
                return Likes == null ? 0 : Likes.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalLikesPostsCount
        {
            get
            {
                return Likes == null ? 0 : Likes.Count(post => !post.IsHidden);
            }
        }
        #endregion

        public DateTime LastLikesUpdate { get; set; }
        #endregion

        #region Photos
        public List<IPost> Photos { get; protected set; }

        public IEnumerable<IPost> UnreadPhotosPosts
        {
            get { return Photos.Where(itm => !itm.Read); }
        }

        public IEnumerable<IPost> ReadPhotosPosts
        {
            get { return Photos.Where(itm => itm.Read); }
        }

        #region Count
        public int UnreadPhotosPostsCount
        {
            get
            {
                return Photos == null ? 0 : Photos.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadPhotosPostsCount
        {
            get
            {
                return Photos == null ? 0 : Photos.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalPhotosPostsCount
        {
            get
            {
                return Photos == null ? 0 : Photos.Count(post => !post.IsHidden);
            }
        }
        #endregion

        public DateTime LastPhotosUpdate { get; set; }
        #endregion

        #region Statuses
        public List<IPost> Statuses { get; protected set; }

        public IEnumerable<IPost> UnreadStatusesPosts
        {
            get { return Statuses.Where(itm => !itm.Read); }
        }

        public IEnumerable<IPost> ReadStatusesPosts
        {
            get { return Statuses.Where(itm => itm.Read); }
        }

        #region Count
        public int UnreadStatusesPostsCount
        {
            get
            {
                return Statuses == null ? 0 : Statuses.Count(post => !post.Read && !post.IsHidden);
            }
        }

        public int ReadStatusesPostsCount
        {
            get
            {
                return Statuses == null ? 0 : Statuses.Count(post => post.Read && !post.IsHidden);
            }
        }

        public int TotalStatusesPostsCount
        {
            get
            {
                return Statuses == null ? 0 : Statuses.Count(post => !post.IsHidden);
            }
        }
        #endregion

        public DateTime LastStatusesUpdate { get; set; }
        #endregion

        #region Posttypes
        public bool IsPage { get { return CheckIsPage(); } }
        public bool IsUser { get { return CheckIsUser(); } }
        public bool IsApp { get { return CheckIsApp(); } }
        #endregion 
        
        public List<Post> Posts { get; protected set; }

        public StakeHolder(string id, string name, 
            string category = null, bool dontReadFromWeb = false,
            bool dontreadsmallpicture = false)
        {
            Columns = new Dictionary<string, object>();
            Posts = new List<Post>();
            Likes = new List<IPost>();
            Photos = new List<IPost>();
            NewsFeeds = new List<IPost>();
            WallFeeds = new List<IPost>();
            Statuses = new List<IPost>();
            Notes = new List<IPost>();
            BelongsToCategories = new List<ICategory>();
            createdname = name;
            ID = id;
            FaceBookCategory = category??string.Empty;
            Disabled = false;
            AddedDate = DateTime.Now;
            LastUpdateDate = DateTime.Now;
            // Runs last, after every list and field is set, because the web read reaches Columns
            // and Name. If dontReadFromWeb is true, Columns stays empty and the FB properties
            // return empty values.
            if (!dontReadFromWeb) UpdateStakeholderData(dontreadsmallpicture);
        }

        #region Adds
        public void AddNotePost(IPost feed)
        {
            if (Notes == null)
                Notes = new List<IPost>();
            Notes.Add(feed);
        }

        public void AddNotePost(IPost feed, IEqualityComparer<IPost> postcomparer)
        {
            if (Notes == null)
                Notes = new List<IPost>();
            // With a comparer, a post that matches one already in the list is skipped. The
            // single-argument overloads append duplicates.
            if (!Notes.Contains(feed, postcomparer))
                Notes.Add(feed);
        }

        public void AddWallFeedPost(IPost feed)
        {
            if (WallFeeds == null)
                WallFeeds = new List<IPost>();
            WallFeeds.Add(feed);
        }

        public void AddWallFeedPost(IPost feed, IEqualityComparer<IPost> postcomparer)
        {
            if (WallFeeds == null)
                WallFeeds = new List<IPost>();
            if (!WallFeeds.Contains(feed, postcomparer))
                WallFeeds.Add(feed);
        }

        public void AddNewsFeedPost(IPost post)
        {
            if (NewsFeeds == null)
                NewsFeeds = new List<IPost>();
            NewsFeeds.Add(post);
        }

        public void AddNewsFeedPost(IPost feed, IEqualityComparer<IPost> postcomparer)
        {
            if (NewsFeeds == null)
                NewsFeeds = new List<IPost>();
            if (!NewsFeeds.Contains(feed, postcomparer))
                NewsFeeds.Add(feed);
        }

        public void AddLikePost(IPost like)
        {
            if (Likes == null)
                Likes = new List<IPost>();
            Likes.Add(like);
        }

        public void AddLikePost(IPost like, IEqualityComparer<IPost> postcomparer)
        {
            if (Likes == null)
                Likes = new List<IPost>();
            // The duplicate check uses the comparer, while the add goes through the
            // single-argument overload, which appends without checking.
            if (!Likes.Contains(like, postcomparer))
                AddLikePost(like);
        }

        public void AddPhotoPost(IPost photo)
        {
            if (Photos == null)
                Photos = new List<IPost>();
            Photos.Add(photo);
        }
        public void AddPhotoPost(IPost photo, IEqualityComparer<IPost> postcomparer)
        {
            if (Photos == null)
                Photos = new List<IPost>();
            if (!Photos.Contains(photo, postcomparer))
                AddPhotoPost(photo);
        }

        public void AddStatusPost(IPost status)
        {
            if (Statuses == null)
                Statuses = new List<IPost>();
            Statuses.Add(status);
        }
        
        public void AddStatusPost(IPost status, IEqualityComparer<IPost> postcomparer)
        {
            if (Statuses == null)
                Statuses = new List<IPost>();
            if (!Statuses.Contains(status, postcomparer))
                Statuses.Add(status);
        }

        #endregion

        #region Check for Page, User or App

        /// <summary>
        /// Checks if a stakeholder is a Page
        /// </summary>
        /// <returns>True if the stakeholder is a page</returns>
        public bool CheckIsPage()
        {
            // Kind is inferred from which columns the graph returned. The checks are independent,
            // so more than one can be true, or none if Columns is empty.
            return Columns.ContainsKey("category");
        }

        /// <summary>
        /// Checks if a stakeholder is a user
        /// </summary>
        /// <returns>True if the stakeholder is a user</returns>
        public bool CheckIsUser()
        {
            return Columns.ContainsKey("first_name") && Columns.ContainsKey("last_name");
        }

        /// <summary>
        /// Checks if a stakeholder is an app
        /// </summary>
        /// <returns>True if the stakeholder is an app</returns>
        public bool CheckIsApp()
        {
            return Columns.ContainsKey("namespace");
        }

        #endregion

        #region Add to/Remove from Category

        /// <summary>
        /// Adds a stakeholder to a category
        /// </summary>
        /// <param name="category"> The category to which the stakeholder should be added </param>
        public void AddToCategory(ICategory category)
        {
            // Adds on both sides only when the category is missing, so repeated calls do not loop
            // back and forth between the stakeholder and the category.
            if (!BelongsToCategories.Contains(category))
            {
                BelongsToCategories.Add(category);
                category.AddStakeHolder(this);
            }
        }

        /// <summary>
        /// Removes a stakeholder from a category
        /// </summary>
        /// <param name="category"> The category from which the stakeholder should be removed </param>
        public void RemoveFromCategory(ICategory category)
        {
            // The local entry is removed before category.RemoveStakeHolder runs, so a callback
            // into this method finds nothing left to remove.
            if (BelongsToCategories.Contains(category))
            {
                BelongsToCategories.Remove(category);
                category.RemoveStakeHolder(this);
            }
        }

        public void ClearCategories()
        {
            if (BelongsToCategories == null)
                BelongsToCategories = new List<ICategory>();
            // Removes one category at a time through RemoveFromCategory, so each category also
            // drops this stakeholder. Iterating the list directly would fail because it changes
            // while it is walked.
            while (BelongsToCategories.Count > 0)
            {
                RemoveFromCategory(BelongsToCategories.First());
            }
        }
        #endregion

        #region Limit refresh private methods
        private bool IsGeneralRefreshLimitPassed()
        {

            // When LimitRefreshTime is off, a refresh is always due. LastRefreshTime is the latest
            // of the five per-kind update times, so one recent update of any kind holds back the
            // general refresh. Example: a limit of 30 and a latest update 29.5 minutes ago gives
            // false.
            return LimitRefreshTime ? (DateTime.Now - LastRefreshTime).TotalMinutes >= LimitRefreshTimeMinutes : true;
        }
        private bool IsPhotosRefreshLimitPassed()
        {
            if (!RefreshPhotos)
                return false;
            // A kind that is switched off never needs a refresh, whatever the limit. An update
            // time never set stays DateTime.MinValue, so the elapsed minutes are huge and the test
            // passes on first use.
            return LimitRefreshTime? (DateTime.Now - LastPhotosUpdate).TotalMinutes >= LimitRefreshTimeMinutes:true;
        }

        private bool IsLikesRefreshLimitPassed()
        {
            if (!RefreshLikes)
                return false;
            return LimitRefreshTime ? (DateTime.Now - LastLikesUpdate).TotalMinutes >= LimitRefreshTimeMinutes : true;
        }

        private bool IsStatusesRefreshLimitPassed()
        {
            if (!RefreshStatuses)
                return false;
            return LimitRefreshTime ? (DateTime.Now - LastStatusesUpdate).TotalMinutes >= LimitRefreshTimeMinutes : true;
        }

        private bool IsWallFeedRefreshLimitPassed()
        {
            if (!RefreshWallFeed)
                return false;
            return LimitRefreshTime ? (DateTime.Now - LastWallFeedsUpdate).TotalMinutes >= LimitRefreshTimeMinutes : true;
        }

        private bool IsNotesRefreshLimitPassed()
        {
            if (!RefreshNotes)
                return false;
            return LimitRefreshTime ? (DateTime.Now - LastNotesUpdate).TotalMinutes >= LimitRefreshTimeMinutes : true;
        }

        /// <summary>
        /// Starts from the wall feed time and keeps the maximum of the five. A kind never updated
        /// stays at DateTime.MinValue and never wins. The news feed time is not part of this
        /// maximum.
        /// </summary>
        private DateTime GetRefreshTime()
        {
            DateTime latest = LastWallFeedsUpdate;
            if (LastPhotosUpdate > latest)
                latest = LastPhotosUpdate;
            if (LastStatusesUpdate > latest)
                latest = LastStatusesUpdate;
            if (LastLikesUpdate > latest)
                latest = LastLikesUpdate;
            if (LastNotesUpdate > latest)
                latest = LastNotesUpdate;

            return latest;
        }
        #endregion

        public void UpdateUserSmallPicture(bool asAsyc)
        {
            if (!asAsyc)
            {
                Image data = Utils.DownloadImage(string.Format("http://graph.facebook.com/{0}/picture", FBID), Utils.ImageSize.small);
                SmallPicture = data;
            }
            else
            {
                // The result is assigned on a pool thread with no wait or lock, so the caller may
                // read SmallPicture before it arrives.
                Task.Factory.StartNew(() =>
                {
                    Image data = Utils.DownloadImage(string.Format("http://graph.facebook.com/{0}/picture", FBID), Utils.ImageSize.small);
                    SmallPicture = data;
                });
            }
        }

        /// <summary>
        /// Resets the lists containinf activities
        /// </summary>
        public void ResetLists()
        {
            // Notes are not cleared here, so notes survive a reset while the other kinds start
            // empty.
            Statuses= new List<IPost>();
            Likes = new List<IPost>();
            Photos =new List<IPost>();
            NewsFeeds = new List<IPost>();
            WallFeeds = new List<IPost>();
            Posts = null;
        }

        /// <summary>
        /// Init the lists one time
        /// </summary>
        public void InitilizeListsIfNeeded()
        {
            // Lists can be null after deserialization or after external assignment. Only the null
            // ones are created, so existing posts are kept.
            if(Statuses==null)
                Statuses =new List<IPost>();
            if(Likes==null)
                Likes = new List<IPost>();
            if(Photos==null)
                Photos = new List<IPost>();
            if (NewsFeeds == null)
                NewsFeeds = new List<IPost>();
            if(WallFeeds==null)
                WallFeeds = new List<IPost>();
            if(Notes==null)
                Notes =new List<IPost>(0);
            Posts = null;
        }

        /// <summary>
        /// Update the columns and the created name
        /// </summary>
        /// <param name="newColumn"></param>
        /// <param name="name"></param>
        public void UpdateColumnsAndName(Dictionary<string, object> newColumn, string name)
        {
            // Takes the caller's dictionary itself, not a copy, so later changes by the caller
            // show up in the FB properties.
            Columns = newColumn;
            createdname = name;
        }
        

        #region Update stakeholder data and pictures
        /// <summary>
        /// Replaces Columns with the fields of the graph object whose id is ID. If the call throws,
        /// the exception is shown and the old Columns are kept. If the result is not a JsonObject,
        /// the method returns early and never reaches the name fallback or the picture download.
        /// </summary>
        public void UpdateStakeholderData(bool dontreadsmallpicture)
        {
            FacebookClient fb = MultiPurposeSingleton<FacebookClient>.UniqueInstance;

            try
            {
                var list = new Dictionary<string, object>();
                var data = fb.Get((ID ?? "").ToString()) as JsonObject;

                if (data == null) return;

                // Keys and Values are read by the same index, so each value stays paired with its
                // own key. Arrays become lists of dictionaries (a plain element as { key: element })
                // and nested objects go through Utils.BuildObject. A duplicate key would make Add
                // throw and land in the catch block.
                for (int i = 0; i < data.Keys.Count; i++)
                {
                    var tests = data.Values.ElementAt(i);
                    var test = tests;
                    if (tests is JsonArray)
                    {
                        var txtstest = tests as JsonArray;
                        var list2 = txtstest.Select(t => Utils.BuildObject(data.Keys.ElementAt(i), t)).ToList();
                        test = list2;
                    }
                    else if (tests is JsonObject)
                    {
                        var test1 = Utils.BuildObject(tests as JsonObject);
                        test = test1;
                    }
                    list.Add(data.Keys.ElementAt(i), test);
                }
                // Only when no link came back is a link to the profile built from ID, so FBLink is
                // not empty after a successful read.
                if (!list.ContainsKey("link"))
                    list.Add("link", string.Format("http://www.facebook.com/{0}", ID));
                Columns = list;
            }
            catch (Exception e)
            {
                MessageShow.ShowException(this, e, true);
            }
            // Name falls back to createdname, so this branch runs only when both the name column
            // and createdname are empty.
            if (string.IsNullOrEmpty(Name))
            {
                if (Columns.ContainsKey("name"))
                    createdname =  Columns["name"].ToString();
            }

            // Downloads synchronously, so the caller, including the constructor, waits for the
            // picture.
            if (!dontreadsmallpicture)
                UpdateUserSmallPicture(false);
        }
        #endregion

        #region DeletePost
        /// <summary>
        /// Notes have no case here, so a note cannot be deleted this way. PostType.All does
        /// nothing, and any other value throws.
        /// </summary>
        public void DeletePost(PostType type, IPost post)
        {
            switch (type)
            {
                case PostType.NewsFeed:
                    if(NewsFeeds.Contains(post))
                        NewsFeeds.Remove(post);
                    break;
                case PostType.Photo:
                    if (Photos.Contains(post))
                        Photos.Remove(post);
                    break;
                case PostType.Like:
                    if (Likes.Contains(post))
                        Likes.Remove(post);
                    break;
                case PostType.Status:
                    if (Statuses.Contains(post))
                        Statuses.Remove(post);
                    break;

                case PostType.WallFeed:
                    if (WallFeeds.Contains(post))
                        WallFeeds.Remove(post);
                    break;
                case PostType.All:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

#endregion

        #region ToString
        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
