/*
 * Holds the reader's persisted state: stakeholders (people and pages) with their posts, friends,
 * inbox conversations, notification and RSS feeds, categories and filters. It also turns Graph API
 * JSON arrays into that state. The Process methods walk a JsonArray, match each item to stored
 * stakeholders or posts by ID, carry locally kept fields such as comments, read dates and
 * monitored days onto the fresh copy, and report what is new. The count, top-N and mark-as-read
 * methods then query that state for the UI. The shared Stakeholders list is guarded by
 * StakeholdersLock, which OnDeserialization rebuilds. Posts, RSS feeds and page insights are saved
 * to separate files next to the container's own file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aggregator.Core;
using Aggregator.Data;
using Facebook;
using FBReader.Core.Insights;
using FBReader.Util;
using System.IO;
using System.Threading;
using System.Runtime.Serialization;
using FBReader.Core.Facebook;


namespace FBReader.Core
{
    /// <summary>
    /// Serializable with IDeserializationCallback, so the formatter writes the whole object graph
    /// except the [NonSerialized] fields. OnDeserialization then runs once the graph is rebuilt and
    /// restores the lock that was skipped.
    /// </summary>
    [Serializable]
    public class DatabaseContainer : IDeserializationCallback
    {
        #region "Private Fields"
        /// <summary>
        /// Not part of the container's own file: it is written to RSSFileName by
        /// SerializeToBinaryFile and assigned back in DeSerializeBinaryFile. A container loaded any
        /// other way has this field null.
        /// </summary>
        [NonSerialized]
        private RSSFeedsContainer rssfeeds;
        protected List<PostFilter> Postsfilters;
        protected List<NotificationsFilter> Notificationsfilters;
        /// <summary>
        /// Saved separately under a fixed file name in the working directory and restored in
        /// DeSerializeBinaryFile, like rssfeeds.
        /// </summary>
        [NonSerialized]
        private PagesContainer pagescontainer;
        #endregion

        #region "Public Properties"
        /// <summary>
        /// The single notification feed. The constructor leaves it null until SetNotificationLink
        /// creates it, so every reader checks for null first.
        /// </summary>
        public IRSSFeed Notifications { get; protected set; }

        /// <summary>
        /// One feed per page, added by AddNewPageNotificationLink. Counts and "top" queries sum
        /// across all of them together with Notifications.
        /// </summary>
        public List<IRSSFeed> PagesNotifications { get; protected set; }

        /// <summary>
        /// Inbox conversations keyed by their ID. ResetMailPost sets it to null, so readers return
        /// empty results until ProcessInboxPosts rebuilds it.
        /// </summary>
        public List<IMailPost> MailPosts { get; protected set; }

        /// <summary>
        /// Shared across threads. Reads and writes go through StakeholdersLock via GetHolder,
        /// GetAllHolders, AddHolder and DeleteStakeHolder, and at most one entry per ID is expected
        /// because the lookups use SingleOrDefault.
        /// </summary>
        public List<FacebookStakeholder> Stakeholders { get; protected set; }

        /// <summary>
        /// Filled by ProcessFriends and AddMe and matched by stakeholder ID. It is kept apart from
        /// Stakeholders and is not covered by StakeholdersLock.
        /// </summary>
        public List<FacebookStakeholder> Friends { get; protected set; }

        public List<FacebookStakeholder> WereFriends { get; protected set; }

        /// <summary>
        /// A BindingList, so controls bound to it see categories added or removed by AddCategory
        /// and RemoveCategory.
        /// </summary>
        public BindingList<ICategory> Categories { get; protected set; }

        /// <summary>
        /// Reports 0 rather than throwing when Categories is null.
        /// </summary>
        public int CategoriesCount { get { return Categories != null ? Categories.Count : 0; } }

        /// <summary>
        /// The last authentication result, stored with the container so the access token and its
        /// expiry persist between runs.
        /// </summary>
        public FacebookAutentication FBAutenticationData { get; set; }

        public Filters UserFilters { get; set; }

        /// <summary>
        /// Wraps the non-serialized rssfeeds field, so assigning this property is also how
        /// DeSerializeBinaryFile restores the feeds.
        /// </summary>
        public RSSFeedsContainer FeedsContainer { get { return rssfeeds; } set { rssfeeds = value; } }

        public PagesContainer pagesContainer { get { return pagescontainer; } set { pagescontainer = value; } }

        /// <summary>
        /// Word filters that hide posts from the top lists and system notification counts. Every
        /// accessor recreates the list when it is null before using it.
        /// </summary>
        private List<IgnorePostFilter> IgnoreFilters { get; set; }
        #endregion

        /// <summary>
        /// ReaderWriterLockSlim cannot be serialized, and a [NonSerialized] field comes back null
        /// after deserialization. OnDeserialization therefore assigns a new instance before
        /// DeSerializeBinaryFile enters it.
        /// </summary>
        [NonSerialized]
        public ReaderWriterLockSlim StakeholdersLock = new ReaderWriterLockSlim();

        /// <summary>
        /// The fields of an OAuth-style login response, kept serializable so they are saved inside
        /// the container.
        /// </summary>
        [Serializable]
        public class FacebookAutentication
        {
            public String AccessToken { get; set; }
            public String Code { get; set; }
            public String ErrorDescription { get; set; }
            public String ErrorReason { get; set; }
            /// <summary>
            /// Expiry time of AccessToken. Callers compare against it to decide whether a new login
            /// is needed.
            /// </summary>
            public DateTime Expires { get; set; }
            public bool IsSuccess { get; set; }
            public String State { get; set; }
        }

        /// <summary>
        /// Creates the lists and sub-containers so a fresh container can be used at once.
        /// Notifications stays null until SetNotificationLink. A deserialized container skips this
        /// constructor, which is why many methods still null-check their collections.
        /// </summary>
        public DatabaseContainer()
        {
            UserFilters = new Filters();
            IgnoreFilters = new List<IgnorePostFilter>();
            FBAutenticationData = new FacebookAutentication();
            Stakeholders = new List<FacebookStakeholder>();
            Friends = new List<FacebookStakeholder>();
            WereFriends = new List<FacebookStakeholder>();
            Categories = new BindingList<ICategory>();
            MailPosts = new List<IMailPost>();
            PagesNotifications = new List<IRSSFeed>();
            FeedsContainer = new RSSFeedsContainer();
            pagesContainer = new PagesContainer();
        }

        #region "Stake Holders Processing"
        /// <summary>
        /// Appends under the write lock without checking for duplicates. The callers in this class
        /// first look the ID up with GetHolder and only add when it is absent.
        /// </summary>
        public void AddHolder(FacebookStakeholder holder)
        {
            StakeholdersLock.EnterWriteLock();
            try
            {
                Stakeholders.Add(holder);
            }
            finally
            {
                StakeholdersLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Bulk form of AddHolder, appending all given holders under a single write lock.
        /// </summary>
        private void AddHolders(List<FacebookStakeholder> holders)
        {
            StakeholdersLock.EnterWriteLock();
            try
            {
                Stakeholders.AddRange(holders);
            }
            finally
            {
                StakeholdersLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes under the write lock. List.Remove matches with the stakeholder's Equals and
        /// returns quietly when nothing matches.
        /// </summary>
        private void RemoveExtendedHolder(FacebookStakeholder holder)
        {
                StakeholdersLock.EnterWriteLock();
                try
                {
                    Stakeholders.Remove(holder);
                }
                finally
                {
                    StakeholdersLock.ExitWriteLock();
                }
        }

        /// <summary>
        /// Resolves the "from" or "to" entry of a post to a stakeholder and returns null when the
        /// key is absent. The entry is either a flat object with name and id, or a wrapper whose
        /// first value lists several objects; in the list form each entry overwrites name, id and
        /// category, so the last one wins. For example, a "to" list of A then B yields B. News feed
        /// ssenders are stored; "to" holders and other sources get a transient holder unless one
        /// with that ID is already stored.
        /// </summary>
        private FacebookStakeholder GetAndCreateIfNeededStakeHolder(Dictionary<string, object> postDicItems, SourceType source, string type, bool dontSaveHolder = false)
        {
            // Only assigns a new list when none exists. This happens outside StakeholdersLock; the
            // later GetHolder and AddHolder calls take the lock.
            if (Stakeholders==null) 
                Stakeholders = new List<FacebookStakeholder>();

            FacebookStakeholder holder;
            if (postDicItems.ContainsKey(type))
            {
                // A present key whose value is not a JsonObject is treated as malformed input and
                // raises ApplicationException instead of returning null.
                var jsonObject = postDicItems[type] as JsonObject;
                if (jsonObject == null) 
                    throw new ApplicationException();

                string name = string.Empty;
                string id = string.Empty;
                string category = string.Empty;

                // This item is really friend or pages... 
                if (jsonObject.ContainsKey("name") && jsonObject.ContainsKey("id"))
                {
                    name = jsonObject["name"] as string;
                    id = jsonObject["id"] as string;
                    // SingleOrDefault over the object's pairs yields a default pair with a null
                    // Key when "category" is missing. The null Key check therefore picks the empty
                    // string instead of calling ToString on a null value.
                    var cat = jsonObject.SingleOrDefault(itm => itm.Key.Equals("category"));
                    category = cat.Key != null ? cat.Value.ToString() : string.Empty;
                }

                //This is the odd ball. The files in the database are not necceary of the type above
                //so we need to find class from key which is class name and depending on 
                // each class type extract the important info we need
                else
                {
                    // On an empty object FirstOrDefault gives a default pair with a null key and
                    // value, so neither branch below runs and id stays empty.
                    var key = jsonObject.FirstOrDefault().Key;
                    var val = jsonObject.FirstOrDefault().Value;

                    // This is a case of list 
                    Dictionary<string, object> firstObj;
                    if (val is JsonArray)
                    {
                        // Each list element is cast to JsonObject (a non-object element throws
                        // InvalidCastException) and rebuilt as a dictionary through
                        // Utils.BuildObject together with the wrapper's key.
                        var cols = (val as JsonArray).Cast<JsonObject>().Select(t => Utils.BuildObject(key, t)).ToList();
                        foreach (var entry in cols)
                        {
                            if (entry.ContainsKey("name"))
                                name = entry["name"] as string;

                            if (entry.ContainsKey("id"))
                                id = entry["id"] as string;

                            if (entry.ContainsKey("category"))
                            {
                                var cat = entry.SingleOrDefault(itm => itm.Key.Equals("category"));
                                category = cat.Key != null
                                               ? cat.Value.ToString()
                                               : string.Empty;
                            }
                        }
                    }
                        // This is a case of object
                    else if (val is JsonObject)
                        firstObj = Utils.BuildObject(key, val as JsonObject);
                }

                // We need now to search if the stakeholder is already in list (if the news has been read already);-)
                if (source == SourceType.FromNewsFeed)
                {
                    // Reuses a stored holder when the ID is known, so posts already read keep
                    // their owner instead of getting a duplicate stakeholder.
                    holder = GetHolder(id);
                    if (holder == null)
                    {
                        // An empty id yields a null holder from a news feed, and
                        // ProcessPostsFromUser skips a post without a usable "from".
                        if (!string.IsNullOrEmpty(id))
                        {
                            // The fourth argument is true when the caller asked not to save the
                            // holder or when this is the recipient side. Only a "from" holder that
                            // is allowed to be saved is added to Stakeholders right after.
                            holder = new FacebookStakeholder(id, name, category, (dontSaveHolder || (type.Equals("to"))),
                                                                         false);
                            if (!dontSaveHolder && type.Equals("from"))
                                AddHolder(holder);
                        }
                    }
                    return holder;
                }

                // Sources other than the news feed never add to Stakeholders: they reuse a stored
                // holder or build a transient one. An empty id still produces a holder on this
                // path.
                holder = GetHolder(id);
                if (holder == null)
                    //We need to create the FacebookStakeholder only if we want read wall posts and there is no record about this holder in DB
                        holder = new FacebookStakeholder(id, name, category, true, false);
                return holder;
            }
            return null;
        }

        /// <summary>
        /// Maps a person object from an inbox conversation to a stakeholder. A null object gives a
        /// new placeholder with ID "0" that is never stored. An object with name and id reuses or
        /// stores a holder. An object missing either key returns null, so callers can receive null
        /// here.
        /// </summary>
        private FacebookStakeholder GetStakeholderForMailPost(JsonObject personDetails)
        {
            FacebookStakeholder returnHolder = null;

            if (personDetails == null)
                returnHolder = new FacebookStakeholder("0", "Facebook news feed reader - User details are not available", null, true, true); // This is case when user hides the person's details in the account settings
            else if (personDetails.ContainsKey("name") && personDetails.ContainsKey("id"))
            {
                string name = personDetails["name"] as string;
                string id = personDetails["id"] as string;
                var cat = personDetails.SingleOrDefault(itm => itm.Key.Equals("category"));
                string category = cat.Key != null ? cat.Value.ToString() : string.Empty;

                returnHolder = GetHolder(id);
                if (returnHolder == null)
                {
                    // Unlike news feed recipients, inbox participants are stored at once, so later
                    // conversations with the same ID reuse this instance.
                    returnHolder = new FacebookStakeholder(id, name, category, false, false);
                    // Stakeholders that only show up in the inbox are added to the list as well
                    AddHolder(returnHolder);
                }
            }
            return returnHolder;
        }

        /// <summary>
        /// Decides whether a post that is already known to be new should still be left out. It
        /// returns true when the post's time is not later than the stored watermark for its type,
        /// and forceUpdate always returns false. Example: with NewestNewsFeedPost at 10:00, a news
        /// feed post updated at 09:59 is aborted, while one updated at 10:01 is kept.
        /// </summary>
        private bool AbortProcess(IPost newpost, FacebookStakeholder holder, bool forceUpdate)
        {
            if (forceUpdate)
                return false;

            // this is a special case when we dont want to update monitor posts unless the updated time
            // is later than the last post this news feed returned
            // if we load more than one stakeholder supply posts we need to compare agianst the user with the latest post stakeholder 
            // in general that will be the news feed post stakeholder
            DateTime? postTimeStamp = null;
            // The updated time takes priority over the created time, so an edited post is compared
            // by its latest change.
            if (!string.IsNullOrEmpty(newpost.Updated))
                postTimeStamp = Utils.ParseDate(newpost.Updated);
            else if (!string.IsNullOrEmpty(newpost.Created))
                postTimeStamp = Utils.ParseDate(newpost.Created);

            // When both times are empty the post is treated as MinValue. Any watermark is at least
            // MinValue, so such a post is always aborted unless forceUpdate is set.
            if (!postTimeStamp.HasValue)
                postTimeStamp = DateTime.MinValue;

            switch (newpost.PostType)
            {
                case PostType.NewsFeed:
                    // The news feed watermark lives on the container, not on the stakeholder,
                    // because one feed mixes posts from many stakeholders.
                    if (NewestNewsFeedPost >= postTimeStamp)
                        return true;
                    break;
                case PostType.Photo:
                    // Photos, likes, statuses, wall posts and notes each compare against their own
                    // per-stakeholder watermark on the holder passed in.
                    if (holder.NewestPhotos >= postTimeStamp )
                        return true;
                    break;
                case PostType.Like:
                    if (holder.NewestLikes >= postTimeStamp )
                        return true;
                    break;
                case PostType.Status:
                    if (holder.NewestStatuses >= postTimeStamp )
                        return true;
                    break;
                case PostType.WallFeed:
                    if (holder.LastWallFeedsUpdate >= postTimeStamp )
                        return true;
                    break;
                case PostType.Note:
                    if (holder.NewestNotes >= postTimeStamp )
                        return true;
                    break;
                case PostType.All:
                case PostType.MailPost:
                case PostType.CommentedOn:
                case PostType.TaggedIn:
                case PostType.NewFriends:
                default:
                    // Only the six post types handled above have a watermark. Any other type
                    // throws, so callers must keep the same set of types that ProcessPostsFromUser
                    // switches on.
                    throw new ArgumentOutOfRangeException();
            }
            return false;
        }

        /// <summary>
        /// Carries local state from the newest stored copy of the same post ID onto the freshly
        /// parsed post: comments, comments read date, monitored days and first added date. The
        /// stored copy stops being monitored, and with deleteOld it is removed, so the fresh copy
        /// replaces it. This must run before AddPost so the added post already holds that state.
        /// </summary>
        private void UpdatePost(List<IPost> feeds, IPost newpost, bool deleteOld)
        {
            // get the last instance of this news feed post since there might be several updates to it
            IPost storedPost = feeds.LastOrDefault(itm => itm.ID == newpost.ID);
            if (storedPost != null)
            {
                newpost.Comments = storedPost.Comments;
                newpost.CommentsReadDate = storedPost.CommentsReadDate;
                newpost.MonitoredDays = storedPost.MonitoredDays;
                newpost.FirstAddedDate = storedPost.FirstAddedDate;
                storedPost.SetMonitorStatus(false, 0);
                if (deleteOld)
                    feeds.Remove(storedPost);
            }
        }

        /// <summary>
        /// Merges an in-memory post into its copy read from disk. Comments are taken only when the
        /// in-memory copy has more: 3 on disk and 5 in memory gives 5, while 5 on disk and 3 in
        /// memory keeps 5. A read date is copied only when set, Read can only go from false to
        /// true, and monitoring days and status always follow the in-memory post.
        /// </summary>
        private static void UpdateSinglePost(IPost oldPost, IPost newpost)
        {
            if (oldPost.Comments.Count() < newpost.Comments.Count()) 
                oldPost.Comments = newpost.Comments;

            if (newpost.CommentsReadDate.HasValue)
                oldPost.CommentsReadDate = newpost.CommentsReadDate;

            oldPost.MonitoredDays = newpost.MonitoredDays;
            
            if (!oldPost.Read && newpost.Read)
                oldPost.Read = true;

                oldPost.SetMonitorStatus(newpost.DoMonitor, newpost.MonitoredDays);
        }

        /// <summary>
        /// For each freshly fetched comment, finds the last stored comment with the same ID and
        /// copies its local fields, including whether it was already shown in a system
        /// notification. Comments with no stored match keep their defaults.
        /// </summary>
        private void UpdatePostComments(IPost matchedPost, List<CommentPost> comments)
        {
            foreach (var commentPost in comments)
            {
                var storedComment = matchedPost.Comments.LastOrDefault(itm => itm.ID == commentPost.ID);
                if (storedComment != null)
                {
                    commentPost.MonitoredDays = storedComment.MonitoredDays;
                    commentPost.CommentsReadDate = storedComment.CommentsReadDate;
                    commentPost.FirstAddedDate = storedComment.FirstAddedDate;
                    commentPost.DisplayedInSystemNotification = storedComment.DisplayedInSystemNotification;
                }
            }
        }


        /// <summary>
        /// Parses one page of posts of a single type for a stakeholder. For each item it resolves
        /// the stakeholders, builds the typed post, carries over stored state, picks an ID or
        /// ID-and-content comparer, and checks whether the holder's list already has the post. New
        /// posts are added when addtoList is set and AbortProcess allows it. The returned list
        /// holds every post judged new, even ones not added, and newitemsExists reports whether
        /// there was any.
        /// </summary>
        public List<IPost> ProcessPostsFromUser(JsonArray webPosts, FacebookStakeholder holder, PostType postType, SourceType sourceType, bool addtoList, bool isPostIdentityContent, bool isPostIdentityContentPages, bool deleteold, bool forceUpdate, out bool newitemsExists)
        {
            newitemsExists = false;

            // This greatlly helps when the news feed has duplicate ids - like e.g. share in more than one page the same video/image
            IEqualityComparer<IPost> comparer = new PostIDComparer();
            // comparer is used for people and comparerPages for pages. A comparer is chosen per
            // item because ID-and-content matching treats an edited post as new while ID matching
            // does not.
            IEqualityComparer<IPost> comparerPages = new PostIDComparer();
            var retList = new List<IPost>();

            // Each element of the array is cast to JsonObject by the foreach. The postType switch
            // throws on an unknown type only when it meets the first item, so an empty array
            // returns an empty list without checking postType.
            foreach (JsonObject jsonObject in webPosts)
            {
            // Each item starts from the people comparer; a page's item swaps it to comparerPages
            // below for that item only.
            comparer = isPostIdentityContent ? (IEqualityComparer<IPost>)new PostIDContentComparer() : new PostIDComparer();

            if (isPostIdentityContentPages)
                comparerPages = new PostIDContentComparer();
            
                // A plain keyed copy of the post, which is what GetAndCreateIfNeededStakeHolder
                // and the post constructors read.
                var dict = new Dictionary<string, object>(jsonObject.Count);
                for (int i = 0; i < jsonObject.Count; i++)
                {
                // Indexing a JsonObject by position yields its key/value pair, so this loop copies
                // the pairs in order.
                var jsonObjectItem = (KeyValuePair<string, object>)jsonObject[i];
                    dict.Add(jsonObjectItem.Key, jsonObjectItem.Value);
                }

                // Photo, like, status and note posts keep all three roles set to the passed
                // holder. Only news feed and wall posts replace them with the parsed sender and
                // recipient.
                var fromHolder = holder; 
                var toHolder = holder; 
                var relatedHolder = holder; 
                IPost newpost = null;
                var isNewItem = false;

                switch (postType)
                {
                    case PostType.NewsFeed:
                    fromHolder = GetAndCreateIfNeededStakeHolder(dict, sourceType, "from"); // The person/page that posted the news feed (may or may not save person in databsae)
                    // A post without a usable sender has no holder to be filed under, so it is skipped.
                    if (fromHolder == null)
                        continue;
                    // A post without a recipient counts as posted to the sender, so fromHolder and
                    // toHolder are then the same and the ID test below is skipped.
                    toHolder = GetAndCreateIfNeededStakeHolder(dict, sourceType, "to") ?? fromHolder; // whom the posted the news feed post to (person/page/group) (saves person if owner of news feed)
                    
                    // this is the second part
                    // every news feed post has the person who posted, and the person who posted the news feed to if the two different
                    // e.g. posting something on pages that are related to you. 
                    // now, if we allow person posting, we need to allow posting on other people and pages that are your friends
                    // if they friends we need to grab the holders of those people
                    relatedHolder = fromHolder; 
                    // The post ID begins with the owner's ID, so the prefix test picks whose list
                    // the post is filed under. Example: for post "123_456" with sender "123" and
                    // recipient "789" it is the sender; for post "789_456" it is the recipient;
                    // when neither prefix matches it stays the sender.
                    if (fromHolder.ID != toHolder.ID)
                    {
                        if (dict.ContainsKey("id") && dict["id"].ToString().StartsWith(fromHolder.ID))
                            relatedHolder = fromHolder;
                        else if (dict.ContainsKey("id") && dict["id"].ToString().StartsWith(toHolder.ID))
                            relatedHolder = toHolder;
                    }

                        // News feed posts take the monitored days of the holder they are filed
                        // under, unlike the other types, which use the passed holder's value.
                        newpost = new NewsFeedPost(dict, fromHolder, toHolder, relatedHolder, false, comparer, relatedHolder.MonitoredDays);
                        UpdatePost(relatedHolder.Posts.NewsFeeds.TotalPosts, newpost, deleteold);

                        // Pages switch to the pages comparer for this item only, because comparer
                        // is reassigned at the top of the next iteration.
                        if (!relatedHolder.IsUser)
                            comparer = comparerPages;

                        isNewItem = !relatedHolder.Posts.NewsFeeds.Contains(newpost,comparer);
                        if (isNewItem)
                            newitemsExists = true;

                    // For news feed posts AbortProcess compares only the container's news feed
                    // watermark, so the holder passed here does not affect that case.
                    if (addtoList && isNewItem && !AbortProcess(newpost, holder, forceUpdate))
                            relatedHolder.AddPost(newpost, comparer);
                        break;
                    // Wall posts are filed under the holder whose wall was read, whoever posted
                    // them. The sender and recipient are only recorded on the post.
                    case PostType.WallFeed:
                        fromHolder = GetAndCreateIfNeededStakeHolder(dict, sourceType, "from");
                        if (fromHolder == null)
                            continue;
                        toHolder = GetAndCreateIfNeededStakeHolder(dict, sourceType, "to") ?? fromHolder;
                        // Update to the person/page whom the wall feed post was made on and add it to the databse if its you
                        relatedHolder = holder;

                        newpost = new WallFeedPost(dict, fromHolder, toHolder, relatedHolder, false, comparer,
                                                           holder.MonitoredDays);
                        // Stored state and the newness check both use the passed holder's wall
                        // feed list, the same list AddPost adds to when relatedHolder is that
                        // holder.
                        UpdatePost(holder.Posts.WallFeeds.TotalPosts, newpost, deleteold);

                        if (!holder.IsUser)
                            comparer = comparerPages;

                        isNewItem = !holder.Posts.WallFeeds.Contains(newpost,comparer);
                        if (isNewItem)
                        newitemsExists = true; 

                    if (addtoList && isNewItem && !AbortProcess(newpost, holder, forceUpdate))
                            relatedHolder.AddPost(newpost, comparer);
                        break;
                    case PostType.Photo:
                        // The remaining types need no stakeholder lookup. They follow the same
                        // sequence against the matching list on the passed holder: carry state,
                        // choose comparer, test newness, then add.
                        newpost = new PhotoPost(dict, fromHolder, toHolder, relatedHolder, false, comparer, holder.MonitoredDays);
                        UpdatePost(holder.Posts.Photos.TotalPosts, newpost, deleteold);

                        if (!holder.IsUser)
                            comparer = comparerPages;

                        isNewItem = !holder.Posts.Photos.Contains(newpost,comparer);
                        if (isNewItem)
                        newitemsExists = true;

                    if (addtoList && isNewItem && !AbortProcess(newpost, holder, forceUpdate))
                            holder.AddPost(newpost, comparer);
                        break;
                    case PostType.Like:
                        newpost = new LikePost(dict, fromHolder, toHolder, relatedHolder, false, comparer,
                                                       holder.MonitoredDays);
                        UpdatePost(holder.Posts.Likes.TotalPosts, newpost, deleteold);

                        if (!holder.IsUser)
                            comparer = comparerPages;

                        isNewItem = !holder.Posts.Likes.Contains(newpost,comparer);
                        if (isNewItem)
                        newitemsExists = true;

                    if (addtoList && isNewItem && !AbortProcess(newpost, holder, forceUpdate))
                            holder.AddPost(newpost, comparer);
                        break;
                    case PostType.Status:
                        newpost = new StatusPost(dict, fromHolder, toHolder, relatedHolder, false, comparer,
                                                         holder.MonitoredDays);
                        UpdatePost(holder.Posts.Statuses.TotalPosts, newpost, deleteold);

                        if (!holder.IsUser)
                            comparer = comparerPages;

                        isNewItem = !holder.Posts.Statuses.Contains(newpost,comparer);
                        if (isNewItem)
                        newitemsExists = true;

                    if (addtoList && isNewItem && !AbortProcess(newpost, holder, forceUpdate))
                            holder.AddPost(newpost, comparer);
                        break;
                    case PostType.Note:
                        newpost = new NotePost(dict, fromHolder, toHolder, relatedHolder, false, comparer,
                                                       holder.MonitoredDays);
                        UpdatePost(holder.Posts.Notes.TotalPosts, newpost, deleteold);

                        if (!holder.IsUser)
                            comparer = comparerPages;

                        isNewItem = !holder.Posts.Notes.Contains(newpost,comparer);
                        if (isNewItem)
                        newitemsExists = true;

                    if (addtoList && isNewItem && !AbortProcess(newpost, holder, forceUpdate))
                            holder.AddPost(newpost, comparer);
                        break;
                    default:
                        // Reached only with a post type this method does not parse, such as All or
                        // MailPost.
                        throw new ArgumentOutOfRangeException("postType");
                }

            // newpost is still set here, because items skipped by continue never reach this point.
            if (isNewItem) 
                retList.Add(newpost);
            }
            return retList;
        }

        /// <summary>
        /// Turns a friends list into stakeholders, keeping only items with both name and id. It
        /// merges them into Friends: unknown IDs are appended and known ones get their columns and
        /// name refreshed. The method returns the freshly built list, which is the same instance as
        /// Friends when Friends was null.
        /// </summary>
        public List<FacebookStakeholder> ProcessFriends(JsonArray postsArray)
        {
            var retVal = new List<FacebookStakeholder>(postsArray.Count);
            foreach (JsonObject jsonObject in postsArray)
            {
                var dict = new Dictionary<string, object>(jsonObject.Count);
                for (int i = 0; i < jsonObject.Count; i++)
                {
                    var jsonObjectItem = (KeyValuePair<string, object>)jsonObject[i];
                    dict.Add(jsonObjectItem.Key, jsonObjectItem.Value);
                }
                if (dict.ContainsKey("name") && dict.ContainsKey("id"))
                {
                    FacebookStakeholder holder = new FacebookStakeholder(
                        dict["id"].ToString(),
                        dict["name"].ToString(),
                        null,
                        true, true);
                    retVal.Add(holder);
                }
            }

            //Update friend list
            var comparer = new FBStakeholderIDComparer();
            if (Friends == null)
                Friends = retVal;
            else
            {
                // We need to update friend list from web - we might need to update the statuses, other items if we subscribed for them

                foreach (FacebookStakeholder updatedFriend in retVal)
                {
                    // SingleOrDefault assumes at most one friend per ID, and both the append and
                    // the in-place update below keep that rule.
                    var foundFriend = Friends.SingleOrDefault(itm => itm.ID == updatedFriend.ID);
                    if (foundFriend == null)
                        Friends.Add(updatedFriend);
                    else
                    {
                        foundFriend.UpdateColumnsAndName(updatedFriend.Columns, updatedFriend.Name);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds the current user to Friends once, matching by stakeholder ID, so repeated calls do
        /// not create duplicates.
        /// </summary>
        public void AddMe(FacebookStakeholder me)
        {
            if (Friends == null)
                Friends = new List<FacebookStakeholder>(1);

            var comparer = new FBStakeholderIDComparer();
            //Add Me
            if (!Friends.Contains(me, comparer))
                Friends.Add(me);
        }

        /// <summary>
        /// Looks an ID up under the read lock and returns null when it is absent. It throws
        /// InvalidOperationException if two stored holders share the ID.
        /// </summary>
        private FacebookStakeholder GetHolder(string id)
        {
            StakeholdersLock.EnterReadLock();
            try
            {
                return Stakeholders.SingleOrDefault(i => i.ID == id);
            }
            finally
            {
                StakeholdersLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Copies the list under the read lock. Callers can then iterate without holding the lock,
        /// and holders added later are not in this copy.
        /// </summary>
        public List<FacebookStakeholder> GetAllHolders()
        {
            StakeholdersLock.EnterReadLock();
            try
            {
                return Stakeholders.ToList();
            }
            finally
            {
                StakeholdersLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Rebuilds the full comment list of one post from a page of comments. Each item must have
        /// a "from" entry; its stakeholder comes from Stakeholders when stored, otherwise a
        /// transient one is made, and it stays null when name or id is missing. Each comment
        /// belongs to the post's owner, picks up local state from the old comment with the same ID,
        /// and then replaces the post's comments entirely.
        /// </summary>
        public List<CommentPost> ProcessComments(JsonArray postsArray, IPost thePost)
        {
            var retVal = new List<CommentPost>(postsArray.Count);
            foreach (JsonObject jsonObject in postsArray)
            {
                var dict = new Dictionary<string, object>(jsonObject.Count);
                for (int i = 0; i < jsonObject.Count; i++)
                {
                    var jsonObjectItem = (KeyValuePair<string, object>)jsonObject[i];
                    dict.Add(jsonObjectItem.Key, jsonObjectItem.Value);
                }

                // this is how we include user data into post that coms in encapsolated
                var userData = dict["from"] as JsonObject;
                string name = string.Empty;
                string id = string.Empty;
                string category = string.Empty;
                FacebookStakeholder holder=null;

                if (userData.ContainsKey("name") && userData.ContainsKey("id"))
                {
                    name = userData["name"] as string;
                    id = userData["id"] as string;
                    var cat = userData.SingleOrDefault(itm => itm.Key.Equals("category"));
                    category = cat.Key != null ? cat.Value.ToString() : string.Empty;

                    // we should take this stakeholder from db if it happens to be there (e.g. to update new likes or photos or status)
                    // otherwise create a new one and dont save is to database;
                    var holderInDataBase = GetHolder(id);
                    // A commenter who is not stored is created but never added to Stakeholders.
                    holder = holderInDataBase ?? new FacebookStakeholder(id, name, category, true, false);
                }

                // we need to know if the post belongs to us or a friend
                // in this case we need to create new post that way when we serialized it afterwards we know which one is which since each one has different serialization file
                // build a new post with comments link and the current holder (since its commmented by it)
                var newpost = new CommentPost(dict, holder, thePost.Belongsto, thePost.Belongsto, false, null,0);
                retVal.Add(newpost);
            }

            // could be more than one
            UpdatePostComments(thePost, retVal);
            // The order matters: UpdatePostComments reads the old comments, so replacing them
            // first would lose every comment's local state.
            thePost.Comments = retVal;

            return retVal;
        }

        /// <summary>
        /// Parses inbox conversations and merges them into MailPosts by conversation ID. A new
        /// conversation is stored with its own message as the first comment. An existing one gets
        /// its counts and time refreshed, plus a synthetic notice when nothing new came back but
        /// the time moved. Every comment on the page is then passed to AddComment. The result lists
        /// every conversation on the page, new or existing.
        /// </summary>
        public List<IMailPost> ProcessInboxPosts(JsonArray postsArray)
        {
            if (MailPosts == null)
                MailPosts = new List<IMailPost>();

            var commentsCompare = new MailCommentIDComparer();
            var retVal = new List<IMailPost>();
            foreach (JsonObject jsonObject in postsArray)
            {
                DateTime? created = null;
                string postID = string.Empty;
                FacebookStakeholder owner = null;
                var tos = new List<FacebookStakeholder>();
                string message = string.Empty;
                // Stays DateTime.MinValue when the item has no updated_time.
                DateTime update = new DateTime();
                int unreadCount = 0;
                int unseenCount = 0;

                if (jsonObject.ContainsKey("id")) postID = jsonObject["id"].ToString();

                // Recipients come as a wrapper object whose first value is the list.
                // GetStakeholderForMailPost returns null for an entry missing name or id, so tos
                // can contain null entries.
                if (jsonObject.ContainsKey("to"))
                {
                    // The to can be more than one so at this point we will treat it as a collection but in the futur - need to rethinking logic
                    var toObject = jsonObject["to"] as JsonObject;
                    var jsonArray = toObject.Values.First() as JsonArray;
                    foreach (JsonObject itemTo in jsonArray)
                    {
                        if (itemTo != null)
                        {
                            var to = GetStakeholderForMailPost(itemTo);
                            tos.Add(to);
                        }
                    }
                }

                // A "from" value that is not an object reaches GetStakeholderForMailPost as null
                // and produces the ID "0" placeholder.
                if (jsonObject.ContainsKey("from"))
                    owner = GetStakeholderForMailPost(jsonObject["from"] as JsonObject);

                // Probably, Facebook eliminated 'from' from the first level API (but forgot to eliminarte it from one call replay from 05-04-2012
                if (owner == null)
                {
                    // does not look good but we might have an account that is not valid (e.g group etc.)
                    owner = tos.LastOrDefault() ?? 
                            new FacebookStakeholder("0", "Facebook news feed reader", null, true, true);
                }

                if (jsonObject.ContainsKey("message")) message = jsonObject["message"].ToString();

                // The counts are parsed with int.Parse, so a non-numeric value throws
                // FormatException and stops the whole page.
                if (jsonObject.ContainsKey("unread")) unreadCount = int.Parse(jsonObject["unread"].ToString());

                if (jsonObject.ContainsKey("unseen")) unseenCount = int.Parse(jsonObject["unseen"].ToString());

                if (jsonObject.ContainsKey("updated_time")) update = Utils.ParseDate(jsonObject["updated_time"].ToString());

                var comments = new List<IMailComment>();
                // Comments also come wrapped. The first value of the wrapper must be an array,
                // otherwise no comments are read for this conversation.
                if (jsonObject.ContainsKey("comments") && jsonObject["comments"] is JsonObject)
                {
                    var commentsJsonObject = jsonObject["comments"] as JsonObject;
                    var jsonArray = commentsJsonObject.Values.First() as JsonArray;
                    if (jsonArray != null)
                    {
                        // Significant issue here -  Facebook eliminates the reset of comments not sent in response to our request. But if we desire 
                        // we can break limit to comments fields to
                        // inbox.limit(10).comments.offset(1).limit(2) and then later .inbox.limit(10).comments.offset(3).limit(4)
                    
                        var commentID = string.Empty;
                        FacebookStakeholder from = null;
                        var commentMessage = string.Empty;
                        var created_time = new DateTime();
                        foreach (JsonObject jsonCommentObject in jsonArray)
                        {
                            if (jsonCommentObject.ContainsKey("id")) commentID = jsonCommentObject["id"].ToString();
                            if (jsonCommentObject.ContainsKey("from"))
                                from = GetStakeholderForMailPost(jsonCommentObject["from"] as JsonObject);
                            if (jsonCommentObject.ContainsKey("message"))
                                commentMessage = jsonCommentObject["message"].ToString();
                            if (jsonCommentObject.ContainsKey("created_time"))
                                created_time = Utils.ParseDate(jsonCommentObject["created_time"].ToString());

                            var newMailComment = new MailComment(commentID, from, commentMessage, created_time);
                            comments.Add(newMailComment);
                            // the first time around the comment should be the last comment

                            if (created == null)
                                created = created_time;
                        }
                    }
                }

                // SingleOrDefault assumes MailPosts holds at most one conversation per ID, which
                // the add-only-when-missing branch below keeps.
                var post = MailPosts.SingleOrDefault(itm => itm.ID == postID);
                if (post == null)
                {
                    post = new MailPost(postID, owner, tos, message, unreadCount, unseenCount, update);
                    MailPosts.Add(post);
                    // The opening message is dated from the first comment when there is one,
                    // otherwise from the conversation's update time.
                    var commentTimeStamp = created ?? update;
                    var comment = new MailComment(postID, owner, message, commentTimeStamp);
                    post.AddComment(comment);
                }
                else
                {
                    // When localization is on with a time zone set, the update time is shifted by
                    // that zone's UTC offset before being compared with the stored time. For
                    // example, an offset of +2h turns 10:00 into 12:00. Without settings or a zone
                    // the raw value is compared.
                    var localUpdate = update;
                    if (CoreShared.ApplicationSettings != null
                        && CoreShared.ApplicationSettings.EnableLocalization
                        && CoreShared.ApplicationSettings.LocalTimeZone != null)
                    {
                        var offset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(update);
                        localUpdate = update.Add(offset);
                    }

                    // this is a wierd situation where the user reads a conversation where they are the last one to comment
                    // when the user does that we dont need to update the databse but need to take that into account and create the
                    // new comment our self when we process to update db
                    if (comments.Count==0 && !post.Update.Equals(localUpdate))
                    {
                        var msg = new MailComment("0",
                                new FacebookStakeholder("0", "Facebook news feed reader", null, true, true),
                                "New inbox message(s)", DateTime.Now);
                        post.UpdateData(update, unreadCount, unseenCount);
                        post.AddComment(msg);
                    }
                    // The refreshed counts and update time are applied whether or not a notice was
                    // added.
                    post.UpdateData(update, unreadCount, unseenCount);
                }

                // Fetched comments are appended in both branches, so a new conversation gets its
                // opening message and then its comments.
                foreach (var comment in comments)
                {
                    post.AddComment(comment);
                }

                retVal.Add(post);
            }

            return retVal;
        }

        #endregion


        #region "Mark as read"
        /// <summary>
        /// Marks stakeholder posts, inbox conversations and both notification sources as read. RSS
        /// feed posts are left alone; MarkRSSFeedPostsAsRead handles those.
        /// </summary>
        public void MarkAllItemsAsRead()
        {
            MarkFacebookPostsAsRead(PostType.All);
            MarkInboxAsRead();
            MarkNotificationsAsRead();
        }

        /// <summary>
        /// Marks one type of stakeholder post as read across a snapshot of all holders. NewsFeed
        /// and WallFeed share one combined list, so asking for either marks both. Types without a
        /// list throw.
        /// </summary>
        public void MarkFacebookPostsAsRead(PostType type)
        {
            var stakeholdersToSearching = GetAllHolders();
            IEnumerable<IPost> posts;
            switch (type)
            {
                case PostType.All:
                    posts =
                        stakeholdersToSearching.SelectMany(itm => itm.Posts.AllPosts).Where(
                            itm => itm.Read == false);
                    break;
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    posts =
                        stakeholdersToSearching.SelectMany(itm => itm.Posts.NewsAndWallFeeds). Where(
                            itm => itm.Read == false);
                    break;
                case PostType.Photo:
                    posts =
                        stakeholdersToSearching.SelectMany(itm => itm.Posts.Photos.TotalPosts).Where(
                            itm => itm.Read == false);
                    break;
                case PostType.Like:
                    posts =
                        stakeholdersToSearching.SelectMany(itm => itm.Posts.Likes.TotalPosts).Where(
                            itm => itm.Read == false);
                    break;
                case PostType.Status:
                    posts =
                        stakeholdersToSearching.SelectMany(itm => itm.Posts.Statuses.TotalPosts).Where(
                            itm => itm.Read == false);
                    break;
                case PostType.Note:
                    posts =
                        stakeholdersToSearching.SelectMany(itm => itm.Posts.Notes.TotalPosts).Where(
                            itm => itm.Read == false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            // The query is lazy and runs here. Setting Read changes only the post, not the lists
            // being enumerated, so the enumeration stays valid.
            foreach (IPost post in posts)
            {
                post.Read = true;
            }
        }

        /// <summary>
        /// Marks whole conversations read. A null MailPosts, as after ResetMailPost, is a no-op.
        /// </summary>
        public void MarkInboxAsRead()
        {
            if (MailPosts != null)
            {
                var posts = MailPosts.Where(itm => itm.Read == false);
                foreach (IMailPost post in posts)
                {
                    post.Read = true;
                }
            }
        }

        public void MarkNotificationsAsRead()
        {
            // Only unread cached items are fetched, so posts that are already read are not touched
            // again.
            List<IRSSPost> results = GetNotificationsFromCache(true);
            foreach (IRSSPost post in results)
            {
                post.Read = true;
            }

            List<IRSSPost> pageResults = GetPagesNotificationsFromCache(true);
            foreach (IRSSPost post in pageResults)
            {
                post.Read = true;
            }
        }

        /// <summary>
        /// Works on cached items only; nothing is fetched from the web here.
        /// </summary>
        public void MarkRSSFeedPostsAsRead()
        {
            List<IRSSPost> posts = GetFeedsPostsFromCache(true);
            foreach (IRSSPost post in posts)
            {
                post.Read = true;
            }
        }
        #endregion

        #region "GetCounts"

        /// <summary>
        /// Sums the per-feed counters of enabled feeds only. FeedsContainer must be set, since this
        /// method does not null-check it.
        /// </summary>
        public int GetRSSFeedsPostCount(bool unreadonly)
        {
            return FeedsContainer.GetFeeds().
                    Where(feed => feed.Disabled == false).
                    Sum(itm => (unreadonly ? itm.UnreadItemsCount : itm.TotalItemsCount));
        }


        /// <summary>
        /// Counts visible posts of one type among holders whose Disabled flag equals
        /// isDisabledMode. The read test (Read == false || Read != unreadonly) counts only unread
        /// posts when unreadonly is true and every post when it is false. Example: a read post with
        /// unreadonly false gives Read != false, which is true, so it is counted.
        /// </summary>
        public int GetPostsCount(List<FacebookStakeholder> holdersTosearching, PostType type, bool unreadonly, bool isDisabledMode)
        {
            switch (type)
            {
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    // NewsFeed and WallFeed both count the combined news and wall list, so asking
                    // for either gives the same total.
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.NewsAndWallFeeds).Count(
                            itm => (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false));
                case PostType.Photo:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Photos.TotalPosts).Count(
                            itm => (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false));
                case PostType.Like:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Likes.TotalPosts).Count(
                            itm => (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false));
                case PostType.Status:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Statuses.TotalPosts).Count(
                            itm => (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false));
                case PostType.Note:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Notes.TotalPosts).Count(
                            itm => (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false));
                case PostType.All:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.AllPosts).Count(
                            itm => (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false));
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Like GetPostsCount, but for the tray notification: a post must be unread whatever
        /// unreadonly says, must contain no active ignore filter text, and must not have been shown
        /// in a system notification yet. With no active filters, Any returns false and nothing is
        /// excluded by text.
        /// </summary>
        public int GetPostsCountForSystemNotification(List<FacebookStakeholder> holdersTosearching, PostType type, bool unreadonly, bool isDisabledMode)
        {
            // Built once per call, so each post is tested against a fixed list of active filter
            // texts.
            var filterText = GetIgnoreFilters(true).Select(itm => itm.FilterText).ToList();

            switch (type)
            {
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.NewsAndWallFeeds).Count(
                            itm => itm.Read == false && (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false) && !filterText.Any(itm.Contains) && (itm.DisplayedInSystemNotification==false));
                case PostType.Photo:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Photos.TotalPosts).Count(
                            itm => itm.Read == false && (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false) && !filterText.Any(itm.Contains) && (itm.DisplayedInSystemNotification==false));
                case PostType.Like:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Likes.TotalPosts).Count(
                            itm => itm.Read == false && (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false) && !filterText.Any(itm.Contains) && (itm.DisplayedInSystemNotification==false));
                case PostType.Status:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Statuses.TotalPosts).Count(
                            itm => itm.Read == false && (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false) && !filterText.Any(itm.Contains) && (itm.DisplayedInSystemNotification==false));
                case PostType.Note:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.Notes.TotalPosts).Count(
                            itm => itm.Read == false && (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false) && !filterText.Any(itm.Contains) && (itm.DisplayedInSystemNotification==false));
                case PostType.All:
                    return holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(s => s.Posts.AllPosts).Count(
                            itm => itm.Read == false && (itm.Read == false || itm.Read != unreadonly) &&
                                   (itm.IsHidden == false) && !filterText.Any(itm.Contains) && (itm.DisplayedInSystemNotification==false));
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Adds the main feed's cached items to those of every page feed; either source is skipped
        /// when null.
        /// </summary>
        public int GetNotificationCount(bool unreadonly)
        {
            int count = 0;
            if (Notifications != null)
                count = Notifications.GetAllItemsFromCache(unreadonly).Count();

            if (PagesNotifications != null)
                count += PagesNotifications.Sum(itm => itm.GetAllItemsFromCache(unreadonly).Count());
            return count;
        }

        /// <summary>
        /// Same sum as GetNotificationCount, but only counting items not yet shown in a system
        /// notification.
        /// </summary>
        public int GetNotificationCountForSystemNotification(bool unreadonly)
        {
            int count = 0;
            if (Notifications != null)
            {
                count =
                    Notifications.GetAllItemsFromCache(unreadonly).Where(itm=>itm.DisplayedInSystemNotification==false).Count();
            }

            if (PagesNotifications != null)
                count +=
                    PagesNotifications.Sum(itm => itm.GetAllItemsFromCache(unreadonly).Where(i=>i.DisplayedInSystemNotification==false).Count());
            return count;
        }

        /// <summary>
        /// Counts individual conversation comments that are unread and not yet shown in a system
        /// notification, rather than whole conversations.
        /// </summary>
        public int GetInboxCountForSystemNotification(bool unreadonly)
        {
            if (MailPosts != null)
            {
                return MailPosts.SelectMany(itm => itm.Conversation).Count(itm => itm.Read == false && itm.DisplayedInSystemNotification==false);
            }
            return 0;
        }

        /// <summary>
        /// Sums each conversation's TotalUnread counter. With unreadonly, conversations already
        /// marked read are left out of the sum.
        /// </summary>
        public int GetInboxCount(bool unreadonly)
        {
            if (MailPosts != null)
                return unreadonly
                           ? MailPosts.Where(itm => itm.Read == false).Sum(itm => itm.TotalUnread)
                           : MailPosts.Sum(itm => itm.TotalUnread);
            return 0;

        }

        /// <summary>
        /// Takes the newest count posts from the cached RSS items, then orders them by feed name
        /// for grouped display; -1 means all posts. Example: 10 posts with count 3 gives the three
        /// newest, grouped by feed. The result is a lazy query over a local list.
        /// </summary>
        public IEnumerable<IRSSPost> GetTopRSSFeedsPosts(bool unreadonly, int count = -1)
        {
            var posts = new List<IRSSPost>(0);
            if (FeedsContainer != null)
                posts.AddRange(FeedsContainer.GetAllFeedsPostsFromCache(unreadonly));

            if (count == -1)
                count = posts.Count;

            return posts.OrderByDescending(itm => itm.Date).Take(count).OrderBy(
                    itm => itm.FeedName);

        }

        /// <summary>
        /// Merges cached items of the main and page notification feeds and returns the newest count
        /// of them, or all when count is -1, as a list.
        /// </summary>
        public IEnumerable<IRSSPost> GetTopNotifications(bool unreadonly, int count = -1)
        {
            var posts = new List<IRSSPost>(0);
            if (Notifications != null)
                posts.AddRange(Notifications.GetAllItemsFromCache(unreadonly).ToList());

            if (PagesNotifications != null)
                posts.AddRange(PagesNotifications.SelectMany(itm => itm.GetAllItemsFromCache(unreadonly)));

            if (count == -1)
                count = posts.Count;

            return posts.OrderByDescending(itm => itm.Date).Take(count).ToList();
        }

        /// <summary>
        /// Items already shown in a system notification are removed before Take, so count limits
        /// the items that remain.
        /// </summary>
        public IEnumerable<IRSSPost> GetTopNotificationsForSystemNotification(bool unreadonly, int count = -1)
        {
            var posts = new List<IRSSPost>(0);
            if (Notifications != null)
                posts.AddRange(Notifications.GetAllItemsFromCache(unreadonly).ToList());

            if (PagesNotifications != null)
                posts.AddRange(PagesNotifications.SelectMany(itm => itm.GetAllItemsFromCache(unreadonly)));

            if (count == -1)
                count = posts.Count;

            return posts.Where(itm => itm.DisplayedInSystemNotification == false).OrderByDescending(itm => itm.Date).Take(count).ToList();
        }

        /// <summary>
        /// Flattens every conversation's comments, optionally only unread ones, newest first. When
        /// count is -1 all of them are returned as a list.
        /// </summary>
        public IEnumerable<IMailComment> GetTopInboxMessagesComments(bool unreadonly, int count = -1)
        {
            if (MailPosts != null)
            {
                IOrderedEnumerable<IMailComment> sortedComments =
                    unreadonly
                        ? MailPosts.SelectMany(itm => itm.Conversation).Where(itm => itm.Read == false).
                              OrderByDescending(itm => itm.Created)
                        : MailPosts.SelectMany(itm => itm.Conversation).
                              OrderByDescending(itm => itm.Created);

                if (count == -1)
                    count = sortedComments.Count();

                return sortedComments.Take(count).ToList();
            }
            return new List<IMailComment>(0);
        }

        /// <summary>
        /// Same as GetTopInboxMessagesComments; when unreadonly is set it also drops comments
        /// already shown in a system notification.
        /// </summary>
        public IEnumerable<IMailComment> GetTopInboxMessagesCommentsForSystemNotification(bool unreadonly, int count = -1)
        {
            if (MailPosts != null)
            {
                IOrderedEnumerable<IMailComment> sortedComments =
                    unreadonly
                        ? MailPosts.SelectMany(itm => itm.Conversation).Where(itm => itm.Read == false && itm.DisplayedInSystemNotification==false).
                              OrderByDescending(itm => itm.Created)
                        : MailPosts.SelectMany(itm => itm.Conversation).
                              OrderByDescending(itm => itm.Created);

                if (count == -1)
                    count = sortedComments.Count();

                return sortedComments.Take(count).ToList();
            }
            return new List<IMailComment>(0);
        }

        /// <summary>
        /// Collects visible posts of one type among holders matching isDisabledMode, using the same
        /// read test as GetPostsCount. It drops posts that contain active ignore filter text or
        /// were already shown in a system notification. The rest are sorted by created-or-updated
        /// time, newest first, and up to count of them are returned as a list.
        /// </summary>
        public IEnumerable<IPost> GetTopFacebookPosts(List<FacebookStakeholder> holdersTosearching, PostType type, bool unreadonly, bool isDisabledMode, int count = -1)
        {
            IEnumerable<IPost> foundPosts;

            var filterText = GetIgnoreFilters(true).Select(itm => itm.FilterText).ToList();
            foundPosts = new List<IPost>(0);
            switch (type)
            {
                case PostType.NewsFeed:
                // NewsFeed and WallFeed share the combined news and wall list here as in the count
                // methods.
                case PostType.WallFeed:
                    foundPosts = holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                        SelectMany(p => p.Posts.NewsAndWallFeeds).Where(
                            itm => (itm.Read == false || itm.Read != unreadonly) && (itm.IsHidden == false) && !filterText.Any(itm.Contains));
                    break;
                case PostType.Photo:
                    foundPosts =
                        holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                                SelectMany(p => p.Posts.Photos.TotalPosts).Where(
                            itm => (itm.Read == false || itm.Read != unreadonly) && (itm.IsHidden == false) && !filterText.Any(itm.Contains));
                    break;
                case PostType.Like:
                    foundPosts =
                        holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                                SelectMany(p => p.Posts.Likes.TotalPosts).Where(
                            itm => (itm.Read == false || itm.Read != unreadonly) && (itm.IsHidden == false) && !filterText.Any(itm.Contains));
                    break;
                case PostType.Status:
                    foundPosts =
                        holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                                SelectMany(p => p.Posts.Statuses.TotalPosts).Where(
                            itm => (itm.Read == false || itm.Read != unreadonly) && (itm.IsHidden == false) && !filterText.Any(itm.Contains));
                    break;
                case PostType.Note:
                    foundPosts =
                        holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                            SelectMany(p => p.Posts.Notes.TotalPosts).Where(
                            itm => (itm.Read == false || itm.Read != unreadonly) && (itm.IsHidden == false) && !filterText.Any(itm.Contains));
                    break;
                case PostType.All:
                    foundPosts =
                        holdersTosearching.Where(s => s.Disabled == isDisabledMode).
                                SelectMany(p => p.Posts.AllPosts).Where(
                            itm => (itm.Read == false || itm.Read != unreadonly) && (itm.IsHidden == false) && !filterText.Any(itm.Contains));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            // With -1, count becomes the number of matches found so far, which is large enough for
            // Take to keep every post.
            if(count==-1)
                count = foundPosts.Count();
                // exclude system notifications

             foundPosts = foundPosts.Where(itm => itm.DisplayedInSystemNotification == false).OrderByDescending(itm => itm.CreatedOrUpdatedDate).Take(count).ToList();

                return foundPosts;
        }

        /// <summary>
        /// Takes the result of GetTopFacebookPosts for the same arguments and returns it again as a
        /// list of at most count posts. The list excludes posts already displayed in a system
        /// notification and is sorted newest first.
        /// </summary>
        public IEnumerable<IPost> GetTopFacebookPostsForSystemNotification(List<FacebookStakeholder> holdersTosearching, PostType type, bool unreadonly, bool isDisabledMode, int count = -1)
        {
            IEnumerable<IPost> foundPosts = GetTopFacebookPosts(holdersTosearching, type, unreadonly,isDisabledMode,
                                                                        count);

            if (count == -1)
                count = foundPosts.Count();

            // exclude system notifications
            foundPosts = foundPosts.Where(itm => itm.DisplayedInSystemNotification == false).OrderByDescending(itm => itm.CreatedOrUpdatedDate).Take(count).ToList();

            return foundPosts;
        }

        #endregion

        #region "Inbox Processing"
        /// <summary>
        /// After this, inbox readers return empty results, and the next ProcessInboxPosts treats
        /// every conversation as new, giving each its opening message again.
        /// </summary>
        public void ResetMailPost()
        {
            MailPosts = null;
        }

        /// <summary>
        /// The read test works like the post counts: unreadonly true gives unread conversations
        /// only, and false gives all of them.
        /// </summary>
        public List<IMailPost> GetInboxItems(bool unreadonly)
        {
            if (MailPosts == null)
                return new List<IMailPost>(0);

            return MailPosts.Where(itm => itm.Read == false || itm.Read == !unreadonly).ToList();
        }
        #endregion

        #region "Notifications Processing"
        /// <summary>
        /// Fetches notification items from the web. With no feed set it returns null rather than an
        /// empty list, showing a message unless suppressErrorDisplay is set, so callers must handle
        /// null.
        /// </summary>
        public List<IRSSPost> GetNotifications(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            if (Notifications != null)
            {
                return Notifications.GetAllItemsFromWeb(onlyUnreadItems, suppressErrorDisplay, showHiddenPosts).ToList();
            }

            if (!suppressErrorDisplay)
                MessageShow.ShowMessage(this, "Notification Feed was not set.", "Unable to refresh Notifications",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return null;
        }

        /// <summary>
        /// The cache variant returns an empty list when no feed is set, unlike GetNotifications,
        /// which returns null.
        /// </summary>
        public List<IRSSPost> GetNotificationsFromCache(bool onlyUnreadItems)
        {
            if (Notifications == null)
                return new List<IRSSPost>(0);

            return Notifications.GetAllItemsFromCache(onlyUnreadItems).ToList();
        }

        /// <summary>
        /// The first call creates the feed with UTF-8 encoding and a fixed title. Later calls
        /// change only its URL, so the feed object and its cached items are kept.
        /// </summary>
        public void SetNotificationLink(string url, bool isPrivate)
        {
            if (Notifications == null)
                Notifications = new RSSFeed(url, isPrivate, false, Encoding.UTF8, "My Facebook Notifications", 0);
            else
            {
                Notifications.RSSUrl = url;
            }
        }

        /// <summary>
        /// Reports a feed reading failure to the user through MessageShow with the exception
        /// carried by the event arguments.
        /// </summary>
        private void Notifications_RSSReadingError(object sender, RSSErrorArgs e)
        {
            MessageShow.ShowException(this, e.RSSException);
        }

        /// <summary>
        /// Fetches all page feeds from the web and flattens their items. It returns null when the
        /// list is null, with the same message rule as GetNotifications.
        /// </summary>
        public List<IRSSPost> GetPagesNotifications(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            if (PagesNotifications != null)
                return
                    PagesNotifications.SelectMany(itm => itm.GetAllItemsFromWeb(onlyUnreadItems, suppressErrorDisplay, showHiddenPosts)).ToList();
            if (!suppressErrorDisplay)
                MessageShow.ShowMessage(this, "Pages Notification Feed was not set.", "Unable to refresh Pages Notifications", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return null;
        }

        /// <summary>
        /// Returns cached items of all page feeds flattened into one list, or an empty list when
        /// there are none.
        /// </summary>
        public List<IRSSPost> GetPagesNotificationsFromCache(bool onlyUnreadItems)
        {
            if (PagesNotifications == null)
                return new List<IRSSPost>(0);

            return
                PagesNotifications.SelectMany(itm => itm.GetAllItemsFromCache(onlyUnreadItems)).ToList();
        }


        /// <summary>
        /// Appends a new feed without checking for an existing one with the same URL. The third
        /// constructor argument is true here and false for the main notification feed.
        /// </summary>
        public void AddNewPageNotificationLink(string pagename, string url, bool isPrivate)
        {
            if (PagesNotifications == null)
                PagesNotifications = new List<IRSSFeed>(1);

            PagesNotifications.Add(new RSSFeed(url, isPrivate, true, Encoding.UTF8, pagename, 0));
        }

        /// <summary>
        /// Removes the given feed instance. A feed that is not in the list, or a null list, leaves
        /// everything unchanged.
        /// </summary>
        public void DeletePageNotificationLink(IRSSFeed feed)
        {
            if (PagesNotifications != null && PagesNotifications.Contains(feed))
                PagesNotifications.Remove(feed);
        }

        /// <summary>
        /// Same reporting as Notifications_RSSReadingError, used for page feeds.
        /// </summary>
        private void PageNotifications_RSSReadingError(object sender, RSSErrorArgs e)
        {
            MessageShow.ShowException(this, e.RSSException);
        }
        #endregion

        #region "Categories Processing"
        /// <summary>
        /// Clears category assignments on each stakeholder from a snapshot. The Categories list
        /// itself is left unchanged.
        /// </summary>
        public void ClearCategories()
        {
            var stakeholdersToSearching = GetAllHolders();
            foreach (var stakeholder in stakeholdersToSearching)
            {
                stakeholder.ClearCategories();
            }
        }

        /// <summary>
        /// Duplicates are detected with Contains, which uses the category's Equals. A duplicate is
        /// not added; an error dialog is shown instead.
        /// </summary>
        public void AddCategory(ICategory category)
        {
            if (Categories == null)
                Categories = new BindingList<ICategory>();

            if (Categories.Contains(category))
            {
                string message = String.Format("The category {0} already exists.", category.CategoryName);
                MessageShow.ShowMessage(this, message, "Can't add category", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Categories.Add(category);
            }
        }

        /// <summary>
        /// A category that still has stakeholders is kept and an error dialog is shown. Only an
        /// empty category is removed.
        /// </summary>
        public void RemoveCategory(ICategory category)
        {
            if (Categories == null)
                Categories = new BindingList<ICategory>();
          
            if (category.StakeHoldersCount > 0)
            {
                string message = String.Format("The category {0} has {1} user/pages in it. Can't delete the category",
                                               category.CategoryName, category.StakeHoldersCount);
                MessageShow.ShowMessage(this, message, "Can't delete category", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
            }
            else
            {
                Categories.Remove(category);
            }
        }

        /// <summary>
        /// An iterator, so the null check runs on the first MoveNext rather than at the call.
        /// Changing Categories while a caller enumerates makes the enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<ICategory> GetCategories()
        {
            if (Categories == null)
                Categories = new BindingList<ICategory>();
            foreach (ICategory t in Categories)
            {
                yield return t;
            }
        }

        /// <summary>
        /// No bounds check: an index outside 0 to CategoriesCount - 1 throws
        /// ArgumentOutOfRangeException from the BindingList.
        /// </summary>
        public ICategory GetCategoryAt(int i)
        {
            return Categories[i];
        }
        #endregion

        #region "FriendsList processing"

        /// <summary>
        /// Returns a snapshot of the stakeholders that are not disabled.
        /// </summary>
        private IEnumerable<FacebookStakeholder> GetActiveStakeholder()
        {
            StakeholdersLock.EnterReadLock();
            try
            {
                // The list is taken inside the read lock, so a concurrent AddHolder or
                // DeleteStakeHolder does not change it while the caller enumerates.
                return Stakeholders.Where(holder => holder.Disabled == false).ToList();
            }
            finally
            {
                StakeholdersLock.ExitReadLock();
            }
        }

        /// <summary>
        /// A holder is included when it is enabled and at least one of its five refresh flags is
        /// set.
        /// </summary>
        private IEnumerable<FacebookStakeholder> GetActiveStakeholderThatNeedRefresh()
        {
            StakeholdersLock.EnterReadLock();
            try
            {
                // Taken inside the read lock, as in GetActiveStakeholder.
                return Stakeholders.Where(holder => holder.Disabled == false && (holder.IsLikesRefreshNeeded || holder.IsNotesRefreshNeeded || holder.IsStatusesRefreshNeeded || holder.IsPhotosRefreshNeeded || holder.IsWallFeedRefreshNeeded)).ToList();
            }
            finally
            {
                StakeholdersLock.ExitReadLock();
            }
        }


        /// <summary>
        /// Each read builds a new snapshot under the read lock, so callers that enumerate it more
        /// than once should keep the result.
        /// </summary>
        public IEnumerable<FacebookStakeholder> ActiveStakeholders
        {
            get
            {
                return GetActiveStakeholder();
            }
        }
        public IEnumerable<FacebookStakeholder> ActiveStakeholdersForRefresh
        {
            get
            {
                return GetActiveStakeholderThatNeedRefresh();
            }
        }
        /// <summary>
        /// Removes the stakeholder from the shared list under the write lock; List.Remove matches
        /// with the stakeholder's Equals.
        /// </summary>
        public void DeleteStakeHolder(FacebookStakeholder holder)
        {
            StakeholdersLock.EnterWriteLock();
            try
            {
                Stakeholders.Remove(holder);
            }
            finally
            {
                StakeholdersLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Calls ResetLists on every stakeholder in a snapshot; the stakeholders themselves stay in
        /// the list.
        /// </summary>
        public void ResetStakeholders()
        {
            foreach (var holder in GetAllHolders())
            {
                holder.ResetLists();
            }
        }

        /// <summary>
        /// Lazily flattens the posts that are still monitored across a snapshot of all holders. The
        /// posts themselves are read at the time the caller enumerates.
        /// </summary>
        public IEnumerable<IPost> GetAllMonitoringPosts()
        {
            return GetAllHolders().SelectMany(holder => holder.Posts.AllPosts.Where(post => post.IsStillMonitored));
        }
        #endregion

        #region "Serialize/Deserialize To/From simple file"
        /// <summary>
        /// Saves in this order: RSS feeds when there are any, page insights when there are any, and
        /// per-holder flags. Then, unless the setting forbids it, each changed holder's posts go to
        /// primary\&lt;ID&gt;.stk under the working directory. The container itself is written to
        /// facebookfileName last.
        /// </summary>
        public void SerializeToBinaryFile(string facebookfileName, string RSSFileName, Action<string> callback=null)
        {
            bool hasErrors;

            if (FeedsContainer.FeedsCount > 0)
                FeedsContainer.SerializeToBinaryFile(RSSFileName);

            if (pagesContainer.Pages.Count > 0)
                pagesContainer.SerializeToBinaryFile("PagesInsightsData.dat");

            var comparer = new PostIDContentComparer();

            var holders = GetAllHolders();

            // We try to find this out as often as we can to avoid this check at start of the application
            foreach (var holder in holders)
            {
                // These flags are stored on the holder so they are known at startup without
                // loading its post file.
                holder.HasUnreadPosts = holder.Posts.AllPosts.Any(itm => itm.Read == false);
                holder.IsStillMonitored = holder.Posts.AllPosts.Any(post => post.IsStillMonitored);
            }

            // Check if the user whats to save the whole post or only the monitored ones.
            if (!CoreShared.ApplicationSettings.AppFaceBookSettings.DontSavePostOnExit)
            {
                // Only holders whose data or posts changed are written, which keeps the number of
                // post files rewritten on each save small.
                var changedHolders = holders.Where(holder => holder.IsChanged || holder.Posts.PostsChanged);
                foreach (FacebookStakeholder holder in changedHolders)
                {
                    // The path depends on Environment.CurrentDirectory, so loading and saving must
                    // run with the same working directory.
                    string holderPath = Path.Combine(Environment.CurrentDirectory, @"primary", holder.ID + ".stk");

                    SaveHolderPosts(holder, holderPath, holderPath,
                                    out hasErrors, comparer, callback);
                }

            }

            Utils.SerializeToBinaryFile(this, facebookfileName, out hasErrors);
        }

        /// <summary>
        /// Writes a holder's posts to tofilename. When the holder's posts were not loaded from
        /// disk, it first reads fromfilename and merges into it: matching disk posts take the
        /// in-memory state, new posts are added, and holder.Posts becomes the merged container. If
        /// reading or merging throws, the exception is ignored and the in-memory posts alone are
        /// written. The change flags are cleared only when writing succeeds.
        /// </summary>
        public static void SaveHolderPosts(FacebookStakeholder holder, string fromfilename, string tofilename,
                                            out bool hasErrors, PostIDContentComparer comparer, Action<string> callback)
        {
                if (!holder.IsLoaded)
                {
                    try
                    {
                        var postsOnDisk = Utils.DeSerializeBinaryFile<FBPostsContainer>(fromfilename, true);
                        foreach (var currentPost in holder.Posts.AllPosts)
                        {
                            // Contains and the FirstOrDefault below use the same ID-and-content
                            // comparer, so the disk post found is the one the check matched.
                            if (postsOnDisk.AllPosts.Contains(currentPost, comparer))
                            {
                                var postOnDisk =
                                    postsOnDisk.AllPosts.FirstOrDefault(itm => comparer.Equals(itm, currentPost));
                                if (postOnDisk != null)
                                {
                                    UpdateSinglePost(postOnDisk, currentPost);
                                }

                            }
                        }
                        // Posts that exist only in memory are added to the disk container after
                        // the matched ones are updated.
                        postsOnDisk.AddNewPosts(holder.Posts);
                        holder.Posts = postsOnDisk;
                    }
                    catch (Exception)
                    {
                        
                    }
                }
     
                // Holders loaded at startup skip the merge and write their in-memory posts
                // directly, because those posts already include everything that was on disk.
                Utils.SerializeToBinaryFile(holder.Posts, tofilename, out hasErrors);
                if (!hasErrors)
                {
                    holder.IsChanged = false;
                    holder.Posts.PostsChanged = false;
                }
                if (callback != null)
                    callback(String.Format("{0} has been saved to disk", holder.Name));

        }

        /// <summary>
        /// Reads the container and then its two separately saved parts, which the container file
        /// does not contain. It then loads the posts of every holder marked DoLoadOnStart from
        /// primary\&lt;ID&gt;.stk and sets IsLoaded, so SaveHolderPosts later writes them without
        /// merging. The lock can be entered here because OnDeserialization has already replaced it.
        /// </summary>
        public static DatabaseContainer DeSerializeBinaryFile(string facebookfileName, string RSSFileName, Action<string> callback=null)
        {
            var container = Utils.DeSerializeBinaryFile<DatabaseContainer>(facebookfileName);
            container.rssfeeds = Utils.DeSerializeBinaryFile<RSSFeedsContainer>(RSSFileName);
            container.pagesContainer = Utils.DeSerializeBinaryFile<PagesContainer>("PagesInsightsData.dat");

            container.StakeholdersLock.EnterReadLock();
            foreach (FacebookStakeholder holder in container.Stakeholders)
            {
                if (holder.DoLoadOnStart)
                {
                    string holderPath = Path.Combine(Environment.CurrentDirectory, @"primary", holder.ID + ".stk");
                
                    holder.Posts = Utils.DeSerializeBinaryFile<FBPostsContainer>(holderPath);
                    holder.IsLoaded = true;
                    if (callback != null)
                        callback(String.Format("{0} has been loaded from disk", holder.Name));
                }
            }
            container.StakeholdersLock.ExitReadLock();
            return container;
        }

        #endregion

        #region "Filters Processing"

        /// <summary>
        /// Creates a post filter tied to this container and stores it in UserFilters, returning it
        /// so the caller can configure it.
        /// </summary>
        public PostFilter AddNewPostFilter(string filterText)
        {
            var filter = new PostFilter(this, filterText);
            UserFilters.PostsFilters.Add(filter);
            return filter;
        }

        public void DeletePostFilter(PostFilter filter)
        {
            UserFilters.PostsFilters.Remove(filter);
        }

        /// <summary>
        /// Same pattern as AddNewPostFilter, for notification filters.
        /// </summary>
        public NotificationsFilter AddNewNotificationFilter(string filterText)
        {
            var filter = new NotificationsFilter(this, filterText);
            UserFilters.NotificationsFilters.Add(filter);
            return filter;
        }

        public void DeleteNotificationFilter(NotificationsFilter filter)
        {
            UserFilters.NotificationsFilters.Remove(filter);
        }

        /// <summary>
        /// With onlyActive false the live list itself is returned, so changes through it affect the
        /// stored filters. Otherwise a lazy query over the active ones is returned.
        /// </summary>
        public IEnumerable<IgnorePostFilter> GetIgnoreFilters(bool onlyActive=false)
        {
            if (IgnoreFilters == null) 
                IgnoreFilters = new List<IgnorePostFilter>();
            if (!onlyActive)
                return IgnoreFilters;
            return IgnoreFilters.Where(itm => itm.ActiveFilter);
        }

        public void DeleteIgnoreFilter(IgnorePostFilter filter)
        {
            if (IgnoreFilters==null) 
                IgnoreFilters = new List<IgnorePostFilter>();

            if (IgnoreFilters.Contains(filter)) 
                IgnoreFilters.Remove(filter);
        }

        /// <summary>
        /// Appends without checking for an existing filter with the same text, so the same text can
        /// be added more than once.
        /// </summary>
        public IgnorePostFilter AddNewIgnoreFilter(string filtertext)
        {
            if (IgnoreFilters==null) 
                IgnoreFilters = new List<IgnorePostFilter>();

            var filter = new IgnorePostFilter(this, filtertext);
            IgnoreFilters.Add(filter);
            return filter;
        }

        /// <summary>
        /// Combines followed-up RSS posts with followed-up, non-ignored notifications from both
        /// notification sources. Union drops items that are equal by default equality, and the
        /// result is sorted newest first.
        /// </summary>
        public List<IRSSPost> GetAllRSSFollowUpPosts()
        {
            var rssPosts = FeedsContainer.GetAllFollowUpPosts();

            var notificationPosts = GetNotificationsFromCache(false).Where(itm=>itm.FollowUp && !itm.IgnoreThisPost);
            var pagesNotificationPosts = GetPagesNotificationsFromCache(false).Where(itm => itm.FollowUp && !itm.IgnoreThisPost);

            return notificationPosts.Union(pagesNotificationPosts).Union(rssPosts).OrderByDescending(itm=>itm.Date).ToList();
        }
        #endregion

        #region "RSS Processing"

        /// <summary>
        /// Fetches every feed from the web and flattens the items. Unlike the notification variants
        /// it creates an empty container instead of returning null.
        /// </summary>
        public List<IRSSPost> GetFeedsPosts(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            if (FeedsContainer == null)
                FeedsContainer = new RSSFeedsContainer();
            return
                FeedsContainer.GetFeeds().SelectMany(itm => itm.GetAllItemsFromWeb(onlyUnreadItems, suppressErrorDisplay, showHiddenPosts)).
                    ToList();
        }

        /// <summary>
        /// Flattens cached items of every feed and returns an empty list when there is no
        /// container.
        /// </summary>
        public List<IRSSPost> GetFeedsPostsFromCache(bool onlyUnreadItems)
        {
            if (FeedsContainer == null)
                return new List<IRSSPost>(0);

            return
                FeedsContainer.GetFeeds().SelectMany(itm => itm.GetAllItemsFromCache(onlyUnreadItems)).
                    ToList();
        }

        /// <summary>
        /// Creates the container on first use, so adding a feed works even after a load that left
        /// it null.
        /// </summary>
        public void AddNewFeed(IRSSFeed feed)
        {
            if (FeedsContainer == null)
                FeedsContainer = new RSSFeedsContainer();
            FeedsContainer.AddFeed(feed);
        }

        /// <summary>
        /// Deletes only a feed the container actually holds; other calls do nothing.
        /// </summary>
        public void Deletefeed(IRSSFeed feed)
        {
            if (FeedsContainer != null && FeedsContainer.GetFeeds().Contains(feed))
                FeedsContainer.DeleteFeed(feed);
        }

        #endregion

        /// <summary>
        /// Runs after the formatter has rebuilt the object graph. It replaces the non-serialized
        /// lock so DeSerializeBinaryFile and every locked accessor have a lock to enter.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            StakeholdersLock = new ReaderWriterLockSlim();
        }


        /// <summary>
        /// Copies Db.dat from the working directory to the first free backup file name. It tries a
        /// fixed name first, then the same name with (1), (2) and so on, so existing backups are
        /// never overwritten. Nothing happens when Db.dat is missing.
        /// </summary>
        public void BackupDB()
        {
            if (File.Exists("Db.dat"))
            {
                var filename = "db backup pre 0.1.2.3.0.Dat";
                int i = 1;
                while (File.Exists(filename))
                {
                    filename = string.Format("db backup pre 0.1.2.3.0 ({0}).Dat ",i);
                    i++;
                }
                File.Copy("Db.dat",filename,true);
            }
        }

        /// <summary>
        /// Not saved, so it comes back as DateTime.MinValue after each load.
        /// </summary>
        [NonSerialized]
        public DateTime lastshowedNotification;
        /// <summary>
        /// Stored with the container so a loaded database carries its own version string.
        /// </summary>
        public string DBVersion { get; set; }
        public DateTime LastUpdateNewsFeed { get; set; }
        /// <summary>
        /// The container-wide watermark that AbortProcess compares news feed posts against. A post
        /// timed at or before it is not added unless the update is forced.
        /// </summary>
        public DateTime NewestNewsFeedPost { get; set; }

    }
}
