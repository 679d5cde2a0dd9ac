/*
 * Holds the reader's in-memory model and builds it from Facebook Graph JSON arrays. Posts,
 * comments, friends and inbox threads are parsed into StakeHolder objects kept in two lists:
 * Stakeholders for holders met through the news feed and ExtendedStakeholders for those met
 * elsewhere. A holder moves to the first list once the news feed mentions it. Counting and top-N
 * query methods read those lists plus the RSS notification feeds and the inbox, apply read,
 * hidden, disabled and ignore-filter rules, and can flag results as shown in a system
 * notification. The object is saved and loaded as binary data, but the RSS feed container and the
 * pages container are left out of that stream and written to their own files, so
 * DeSerializeBinaryFile must reattach them and UpdateDatabase re-creates null lists after a load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using FBReader.Util;
using Aggregator.Core;
using Facebook;
using System.IO;
using FBReader.Core.Insights;
using Aggregator.Data;

namespace FBReader.Core
{
    /// <summary>
    /// Serializable so the backing fields of the auto-properties are written by binary
    /// serialization; every type reachable through a serialized field must be serializable too,
    /// while the two containers and lastshowedNotification are excluded.
    /// </summary>
    [Serializable]
    public class Containers
    {
        #region Properties

        /// <summary>
        /// Plain data holder for the outcome of a Facebook sign-in: token, code, error details,
        /// expiry and a success flag. This class only creates an empty instance of it and never
        /// reads it.
        /// </summary>
        [Serializable]
        public class FacebookAutentication
        {
            public string AccessToken { get; set; }
            public string Code { get; set; }
            public string ErrorDescription { get; set; }
            public string ErrorReason { get; set; }
            public DateTime Expires { get; set; }
            public bool IsSuccess { get; set; }
            public string State { get; set; }
        }

        /// <summary>
        /// Excluded from this object's binary stream. SerializeToBinaryFile writes it to its own
        /// file and DeSerializeBinaryFile reads it back, because after plain deserialization it
        /// would be null.
        /// </summary>
        [NonSerialized]
        RSSFeedsContainer rssfeeds;
        /// <summary>
        /// Same treatment as rssfeeds, but stored under the fixed file name PagesInsightsData.dat.
        /// </summary>
        [NonSerialized]
        PagesContainer pagescontainer;
        /// <summary>
        /// The user's notification RSS feed. It is null until SetNotificationLink is called, and
        /// each reader below checks for null before using it.
        /// </summary>
        public IRSSFeed Notifications { get; protected set; }
        /// <summary>
        /// One RSS feed per page, appended by AddNewPageNotificationLink; the readers treat a null
        /// list as having no items.
        /// </summary>
        public List<IRSSFeed> PagesNotifications { get; protected set; }
        public List<IMailPost> MailPosts { get; protected set; }
        /// <summary>
        /// Holders reached through the news feed. Lookups use SingleOrDefault by ID, so each ID
        /// must appear at most once here or the lookup throws InvalidOperationException.
        /// </summary>
        public List<StakeHolder> Stakeholders { get; protected set; }
        /// <summary>
        /// Holders first seen through any SourceType other than FromNewsFeed.
        /// GetAndCreateIfNeededStakeHolder moves one into Stakeholders when the news feed later
        /// references its ID; IDs must stay unique here for the same SingleOrDefault reason.
        /// </summary>
        public List<StakeHolder> ExtendedStakeholders { get; protected set; }
        /// <summary>
        /// Merged by ProcessFriends and AddMe, matching entries by ID.
        /// </summary>
        public List<StakeHolder> Friends { get; protected set; }
        public List<StakeHolder> WereFriends { get; protected set; }
        /// <summary>
        /// Only read by UpdateDatabase, which checks that each stored post is a NewsFeedPost.
        /// </summary>
        public List<Post> Posts { get; protected set; }
        public BindingList<ICategory> Categories { get; protected set; }
        /// <summary>
        /// Reports 0 instead of throwing when Categories is null.
        /// </summary>
        public int CategoriesCount
        {
            get
            {
                return Categories != null ? Categories.Count : 0;
            }
        }

        public Containers.FacebookAutentication FBAutenticationData { get; set; }

        public Filters UserFilters { get; set; }
        public RSSFeedsContainer FeedsContainer
        {
            get
            {
                return rssfeeds;
            }
            set
            {
                rssfeeds = value;
            }
        }

        public PagesContainer pagesContainer
        {
            get
            {
                return pagescontainer;
            }
            set
            {
                pagescontainer = value;
            }
        }

        /// <summary>
        /// Private but still serialized with the rest of the object; the ignore-filter methods
        /// create it on demand because loaded data may hold null here.
        /// </summary>
        List<IgnorePostFilter> IgnoreFilters { get; set; }

        /// <summary>
        /// Lazy query over Stakeholders: each enumeration re-reads the list, so it reflects holders
        /// added or disabled after the property was read, and changing Stakeholders while
        /// enumerating it throws InvalidOperationException.
        /// </summary>
        public IEnumerable<StakeHolder> ActiveStakeholders
        {
            get
            {
                return GetActiveStakeholder();
            }
        }

        /// <summary>
        /// Same lazy behaviour; selects enabled holders whose likes, notes, statuses, photos or
        /// wall feed report that a refresh is due.
        /// </summary>
        public IEnumerable<StakeHolder> ActiveStakeholdersForRefresh
        {
            get
            {
                return GetActiveStakeholderThatNeedRefresh();
            }
        }

        public string DBVersion { get; set; }

        /// <summary>
        /// Time reference for the shown-flag logic in GetTopInboxMessagesComments and
        /// GetTopFacebookPosts. Not serialized, so after loading it holds DateTime.MinValue and the
        /// elapsed-time checks pass at once.
        /// </summary>
        [NonSerialized]
        public DateTime lastshowedNotification;

        #endregion

        #region consructors

        /// <summary>
        /// Creates every list and both containers so a new instance needs no null checks; Posts,
        /// Notifications and DBVersion stay null.
        /// </summary>
        public Containers()
        {
            UserFilters = new Filters();
            IgnoreFilters = new List<IgnorePostFilter>();
            FBAutenticationData = new FacebookAutentication();
            Stakeholders = new List<StakeHolder>();
            ExtendedStakeholders = new List<StakeHolder>();
            Friends = new List<StakeHolder>();
            WereFriends = new List<StakeHolder>();
            Categories = new BindingList<ICategory>();
            MailPosts = new List<IMailPost>();
            PagesNotifications = new List<IRSSFeed>();
            FeedsContainer = new RSSFeedsContainer();
            pagesContainer = new PagesContainer();
        }

        #endregion

        /// <summary>
        /// Turns one page of Graph API post objects into IPost objects for the given holder and
        /// returns only those not already stored. postType picks the class to build and the holder
        /// list to check; addtoList decides whether new posts are also stored; the two
        /// isPostIdentity flags switch duplicate detection from ID-only to ID-plus-content for user
        /// and page holders respectively; deleteold removes an earlier same-ID copy before storing.
        /// Any postType other than the five handled, including All, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<IPost> ProcessPostsFromUser(Facebook.JsonArray webPosts, StakeHolder holder, PostType postType, SourceType sourceType, bool addtoList, bool isPostIdentityContent, bool isPostIdentityContentPages, bool deleteold)
        {
            List<IPost> processPostsFromUser = new List<IPost>();
            foreach (JsonObject obj in webPosts)
            {

                // The comparers are rebuilt for each JSON object because PostIdentity may be
                // replaced by PagePostIdentity further down, and that choice must not carry over
                // to the next post.
                IEqualityComparer<IPost> PostIdentity = new PostIDComparer();
                if (isPostIdentityContent)
                    PostIdentity = new PostIDContentComparer();

                IEqualityComparer<IPost> PagePostIdentity = new PostIDComparer();
                if (isPostIdentityContentPages)
                    PagePostIdentity = new PostIDContentComparer();


                // Copies the JSON entries into a plain dictionary for the post constructors;
                // Dictionary.Add throws ArgumentException if a key repeats.
                Dictionary<string, object> objectDictionary = new Dictionary<string, object>(obj.Count);

                for (int i = 0; i < obj.Count; i++)
                {
                    KeyValuePair<string, object> kvp = (KeyValuePair<string, object>)obj[i];
                    objectDictionary.Add(kvp.Key, kvp.Value);
                }

                // For Photo, Like, Status and Note these defaults stay in place, so sender, target
                // and owner are all the holder being processed.
                var from = holder;
                var to = holder;
                var belongsTo = holder;

                IPost post = null;

                bool newPostFlag = false;

                switch (postType)
                {
                    case PostType.NewsFeed:
                        {
                            // The news feed mixes authors, so the sender comes from the post's
                            // "from" object and may create or promote a holder; the post must
                            // carry "from", since from.ID is read below.
                            from = GetAndCreateIfNeededStakeHolder(objectDictionary, sourceType, "from");

                            // A post with no "to" is treated as addressed to its own author.
                            to = GetAndCreateIfNeededStakeHolder(objectDictionary, sourceType, "to") ?? from;

                            belongsTo = from;

                            // When author and target differ, the owner is chosen by which ID
                            // prefixes the post ID. Example: id "111_999" with from.ID "111" and
                            // to.ID "222" belongs to the author; id "222_999" belongs to the
                            // target; with neither prefix it stays with the author.
                            if (from.ID != to.ID)
                            {
                                if (objectDictionary.ContainsKey("id") && objectDictionary["id"].ToString().StartsWith(from.ID))
                                    belongsTo = from;
                                else if (objectDictionary.ContainsKey("id") && objectDictionary["id"].ToString().StartsWith(to.ID))
                                    belongsTo = to;
                            }
                            // The post is built with the user comparer; the page comparer swap
                            // below affects only the Contains and Add calls.
                            post = new NewsFeedPost(objectDictionary, from, to, belongsTo, false, PostIdentity);

                            if (!belongsTo.IsUser)
                                PostIdentity = PagePostIdentity;

                            // newPostFlag decides both storing and the return value; oldpost looks
                            // in NewsAndWallFeeds rather than NewsFeeds and only gates the delete
                            // step.
                            newPostFlag = !belongsTo.NewsFeeds.Contains(post, PostIdentity);
                            bool oldpost = belongsTo.NewsAndWallFeeds.Contains(post, PostIdentity);

                            if (addtoList && newPostFlag)
                            {
                                // Deletion runs only when an earlier copy exists and the caller
                                // asked for it. With the content comparer an edited post compares
                                // unequal, so this drops the stale same-ID copy and carries its
                                // comments over.
                                if (oldpost)
                                {
                                    if (deleteold)
                                        DeleteIfNeeded(belongsTo.NewsFeeds, post);
                                }

                                belongsTo.AddNewsFeedPost(post, PostIdentity);
                            }
                            break;
                        }
                    case PostType.WallFeed:
                        {
                            // Wall posts keep their author and target from the JSON but always
                            // belong to the holder whose wall was read.
                            from = GetAndCreateIfNeededStakeHolder(objectDictionary, sourceType, "from");

                            to = GetAndCreateIfNeededStakeHolder(objectDictionary, sourceType, "to") ?? from;

                            belongsTo = holder;

                            post = new NewsFeedPost(objectDictionary, from, to, belongsTo, false, PostIdentity);

                            // Page holders use the comparer chosen by isPostIdentityContentPages.
                            if (!holder.IsUser)
                                PostIdentity = PagePostIdentity;

                            newPostFlag = !holder.WallFeeds.Contains(post, PostIdentity);

                            // Unlike the news feed branch, deletion here does not check for an old
                            // copy first; DeleteIfNeeded just finds nothing to remove when no
                            // same-ID post exists.
                            if (addtoList && newPostFlag)
                            {
                                if (deleteold)
                                    DeleteIfNeeded(holder.WallFeeds, post);

                                holder.AddWallFeedPost(post, PostIdentity);
                            }

                            break;
                        }
                    case PostType.Photo:
                        {
                            post = new PhotoPost(objectDictionary, from, to, belongsTo, false, PostIdentity);
                            if (!holder.IsUser)
                                PostIdentity = PagePostIdentity;

                            // The duplicate check is against the holder's photo list only; likes,
                            // statuses and notes below follow the same pattern with their own
                            // lists.
                            newPostFlag = !holder.Photos.Contains(post, PostIdentity);

                            if (addtoList && newPostFlag)
                            {
                                if (deleteold)
                                    DeleteIfNeeded(holder.Photos, post);

                                holder.AddPhotoPost(post, PostIdentity);
                            }
                            break;
                        }
                    case PostType.Like:
                        {
                            post = new LikePost(objectDictionary, from, to, belongsTo, false, PostIdentity);
                            if (!holder.IsUser)
                                PostIdentity = PagePostIdentity;

                            newPostFlag = !holder.Likes.Contains(post, PostIdentity);

                            if (addtoList && newPostFlag)
                            {
                                if (deleteold)
                                    DeleteIfNeeded(holder.Likes, post);

                                holder.AddLikePost(post, PostIdentity);
                            }
                            break;
                        }
                    case PostType.Status:
                        {
                            post = new StatusPost(objectDictionary, from, to, belongsTo, false, PostIdentity);
                            if (!holder.IsUser)
                                PostIdentity = PagePostIdentity;

                            newPostFlag = !holder.Statuses.Contains(post, PostIdentity);

                            if (addtoList && newPostFlag)
                            {
                                if (deleteold)
                                    DeleteIfNeeded(holder.Statuses, post);

                                holder.AddStatusPost(post, PostIdentity);
                            }
                            break;
                        }
                    case PostType.Note:
                        {
                            post = new NotePost(objectDictionary, from, to, belongsTo, false, PostIdentity);
                            if (!holder.IsUser)
                                PostIdentity = PagePostIdentity;

                            newPostFlag = !holder.Notes.Contains(post, PostIdentity);

                            if (addtoList && newPostFlag)
                            {
                                if (deleteold)
                                    DeleteIfNeeded(holder.Notes, post);

                                holder.AddNotePost(post, PostIdentity);
                            }
                            break;
                        }
                    // PostType.All and any other value are rejected. This aborts the whole batch,
                    // so the posts gathered for the return value are lost, while any already
                    // stored in earlier iterations stay stored.
                    default:
                        throw new ArgumentOutOfRangeException("postType");
                }
                // New posts are returned whether or not addtoList stored them.
                if (newPostFlag)
                    processPostsFromUser.Add(post);
            }

            return processPostsFromUser;
        }

        /// <summary>
        /// Removes every post in feeds with the new post's ID and copies each removed post's
        /// Comments and CommentsReadDate onto the new post, so comment read state survives the
        /// replacement; with several matches the last one's values win.
        /// </summary>
        private void DeleteIfNeeded(List<IPost> feeds, IPost newpost)
        {
            // ToList snapshots the matches first, since removing from feeds while enumerating the
            // Where query would throw.
            var todel = feeds.Where(itm => itm.ID == newpost.ID).ToList();
            foreach (var item in todel)
            {
                newpost.Comments = item.Comments;
                newpost.CommentsReadDate = item.CommentsReadDate;
                feeds.Remove(item);
            }
        }

        /// <summary>
        /// Finds or creates the StakeHolder described by postDicItems[type], where type is "from"
        /// or "to", and returns null when that key is absent. News feed sources look in
        /// Stakeholders, then promote from ExtendedStakeholders, then create into Stakeholders;
        /// other sources look in both lists and create into ExtendedStakeholders. dontSaveHolder
        /// suppresses promotion and insertion on the news feed path only.
        /// </summary>
        private StakeHolder GetAndCreateIfNeededStakeHolder(Dictionary<string, object> postDicItems, SourceType source, string type, bool dontSaveHolder = false)
        {
            // Loaded data may lack these lists, so they are created before any lookup.
            if (Stakeholders == null)
                Stakeholders = new List<StakeHolder>();

            if (ExtendedStakeholders == null)
                ExtendedStakeholders = new List<StakeHolder>();

            StakeHolder holder;

            if (postDicItems.ContainsKey(type))
            {
                JsonObject fromObject = postDicItems[type] as JsonObject;

                // A present key whose value is not a JSON object is treated as malformed input.
                if (fromObject == null)
                    throw new ApplicationException();

                string name = string.Empty;
                string id = string.Empty;
                string category = string.Empty;

                // Single-person form: name and id sit directly in the object; category is optional
                // and left empty when absent.
                if (fromObject.ContainsKey("name") && fromObject.ContainsKey("id"))
                {
                    name = fromObject["name"] as string;
                    id = fromObject["id"] as string;
                    // SingleOrDefault over the pairs gives a default KeyValuePair with a null Key
                    // when there is no category, which the next line tests.
                    KeyValuePair<string, object> catgory = fromObject.SingleOrDefault(itm => itm.Key.Equals("category"));
                    category = catgory.Key != null ? catgory.Value.ToString() : string.Empty;
                }
                else
                {
                    // Otherwise the object wraps its content under its first key, whatever that
                    // key is called.
                    var t = fromObject.FirstOrDefault().Value;

                    if (t is JsonArray)
                    {
                        var item = t as JsonArray;

                        var obj =
                            item.Cast<JsonObject>()
                                .Select(jsonItem => (Dictionary<string, object>)FBReader.Util.Utils.BuildObject(jsonItem))
                                .ToList();
                        // Each element overwrites the earlier values, so in a list of several
                        // people the last one decides. Example: [{id "1", name "A"}, {id "2"}]
                        // leaves id "2" but name "A", because the second element has no name.
                        foreach (var jsonObject in obj)
                        {
                            var fromObjects = jsonObject;

                            if (fromObjects.ContainsKey("name"))
                                name = fromObjects["name"] as string;

                            if (fromObjects.ContainsKey("id"))
                                id = fromObjects["id"] as string;

                            if (fromObjects.ContainsKey("category"))
                            {
                                KeyValuePair<string, object> catgory = fromObjects.SingleOrDefault(itm => itm.Key.Equals("category"));
                                category = catgory.Key != null ? catgory.Value.ToString() : string.Empty;
                            }
                        }
                    }
                    else if (t is JsonObject)
                    {
                        Dictionary<string, object> items = FBReader.Util.Utils.BuildObject(t as JsonObject);
                    }
                }
                if (source == SourceType.FromNewsFeed)
                {
                    StakeHolder found = Stakeholders.SingleOrDefault(itm => itm.ID == id);
                    if (found == null)
                    {
                        // A holder first seen elsewhere is promoted: removed from
                        // ExtendedStakeholders and appended to Stakeholders, so it now counts for
                        // the Stakeholders-based queries. With dontSaveHolder it is returned but
                        // left where it was.
                        StakeHolder itm2 = ExtendedStakeholders.SingleOrDefault(itm => itm.ID == id);
                        if (itm2 != null)
                        {
                            if (!dontSaveHolder)
                            {
                                ExtendedStakeholders.Remove(itm2);
                                Stakeholders.Add(itm2);
                            }
                            return itm2;
                        }
                        else
                        {
                            // Without an id no holder is created, found stays null and the method
                            // returns null.
                            if (!string.IsNullOrEmpty(id))
                            {
                                found = new StakeHolder(id, name, category);
                                if (!dontSaveHolder)
                                    Stakeholders.Add(found);
                            }
                        }
                    }
                    holder = found;
                }
                else
                {
                    // Non-news-feed path: holders found in either list are reused and never moved;
                    // unknown ones are created even when id is empty and are stored in
                    // ExtendedStakeholders whatever dontSaveHolder says.
                    StakeHolder found = Stakeholders.SingleOrDefault(itm => itm.ID == id);
                    if (found == null)
                    {
                        found = ExtendedStakeholders.SingleOrDefault(itm => itm.ID == id);
                        if (found == null)
                        {
                            found = new StakeHolder(id, name, category);
                            ExtendedStakeholders.Add(found);
                        }
                    }
                    holder = found;
                }
            }
            else
                holder = null;

            return holder;
        }

        /// <summary>
        /// Resolves a person in a mail thread without storing anything. A null object gives a
        /// placeholder holder with ID "0"; an object lacking name or id gives null; otherwise a
        /// holder from either list is reused, or a new user holder is created but added to no list.
        /// </summary>
        private StakeHolder GetStakeholderForMailPost(JsonObject personDetails)
        {
            StakeHolder holder = null;

            if (personDetails == null)
            {
                // The fifth argument is the same friend flag that ProcessFriends sets.
                holder = new StakeHolder("0", "Facebook news feed reader - User details are not available", null, true, true);
            }
            else if (personDetails.ContainsKey("name") && personDetails.ContainsKey("id"))
            {
                string name = personDetails["name"] as string;
                string id = personDetails["id"] as string;

                KeyValuePair<string, object> catgory = personDetails.SingleOrDefault(itm => itm.Key.Equals("category"));
                string category = catgory.Key != null ? catgory.Value.ToString() : string.Empty;

                holder = Stakeholders.Where(itm => itm.ID == id).SingleOrDefault();
                if (holder == null)
                {
                    holder = ExtendedStakeholders.Where(itm => itm.ID == id).SingleOrDefault();
                    if (holder == null)
                    {
                        bool isUser = true;
                        holder = new StakeHolder(id, name, category, isUser);
                    }
                }
            }

            return holder;
        }

        /// <summary>
        /// Builds one user-and-friend holder per entry that has both name and id, skipping the
        /// rest, then merges them into Friends by ID. Unknown IDs are appended, known ones get
        /// their name and Columns refreshed from the new object. Returns the newly built objects,
        /// not the merged ones.
        /// </summary>
        public List<StakeHolder> ProcessFriends(Facebook.JsonArray postsArray)
        {
            List<StakeHolder> updatedFriends = new List<StakeHolder>(postsArray.Count);

            foreach (JsonObject obj in postsArray)
            {
                Dictionary<string, object> objectDictionary = new Dictionary<string, object>(obj.Count);

                for (int i = 0; i < obj.Count; i++)
                {
                    KeyValuePair<string, object> kvp = (KeyValuePair<string, object>)obj[i];
                    objectDictionary.Add(kvp.Key, kvp.Value);
                }
                if (objectDictionary.ContainsKey("name") && objectDictionary.ContainsKey("id"))
                {
                    bool isUser = true;
                    bool friend = true;
                    StakeHolder holder = new StakeHolder(objectDictionary["id"].ToString(), objectDictionary["name"].ToString(), null, isUser, friend);
                    updatedFriends.Add(holder);
                }
            }
            StakeHolderIDComparer identity;
            identity = new StakeHolderIDComparer();

            // When Friends is null it becomes the very list that is returned, so later changes to
            // one show in the other.
            if (Friends == null)
                Friends = updatedFriends;
            else
            {

                foreach (StakeHolder updatedFriend in updatedFriends)
                {
                    // SingleOrDefault assumes each ID occurs at most once in Friends.
                    var friend = Friends.Where(itm => itm.ID == updatedFriend.ID).SingleOrDefault();
                    if (friend == null)
                        Friends.Add(updatedFriend);
                    else
                    {
                        string name = updatedFriend.Name;
                        friend.UpdateColumnsAndName(updatedFriend.Columns, name);
                    }
                }
            }

            return updatedFriends;
        }

        /// <summary>
        /// Adds the current user's holder to Friends unless it is already there; membership is
        /// tested through StakeHolderIDComparer rather than the default equality.
        /// </summary>
        public void AddMe(StakeHolder me)
        {
            if (Friends == null)
                Friends = new List<StakeHolder>(1);

            StakeHolderIDComparer identity = new StakeHolderIDComparer();

            if (!Friends.Contains(me, identity))
                Friends.Add(me);
        }

        /// <summary>
        /// Turns the comment objects of one post into CommentPost items and returns all of them;
        /// nothing is stored here and no duplicate check is made. Each comment gets thePost's owner
        /// as both from and to, with its author passed separately.
        /// </summary>
        public List<IPost> ProcessComments(Facebook.JsonArray postsArray, IPost thePost)
        {
            List<IPost> processComments = new List<IPost>(postsArray.Count);

            foreach (JsonObject obj in postsArray)
            {
                Dictionary<string, object> objectDictionary = new Dictionary<string, object>(obj.Count);

                for (int i = 0; i < obj.Count; i++)
                {
                    KeyValuePair<string, object> kvp = (KeyValuePair<string, object>)obj[i];
                    objectDictionary.Add(kvp.Key, kvp.Value);
                }

                // Each comment object is expected to carry "from"; indexing a Dictionary with an
                // absent key throws KeyNotFoundException.
                JsonObject fromObject = objectDictionary["from"] as JsonObject;

                string name = string.Empty;
                string id = string.Empty;
                string category = string.Empty;

                StakeHolder stakeHolder = null;

                if (fromObject.ContainsKey("name") && fromObject.ContainsKey("id"))
                {
                    name = fromObject["name"] as string;
                    id = fromObject["id"] as string;

                    KeyValuePair<string, object> catgory = fromObject.SingleOrDefault(itm => itm.Key.Equals("category"));
                    category = catgory.Key != null ? catgory.Value.ToString() : string.Empty;


                    // Only Stakeholders is searched. Authors not found there get a fresh holder
                    // that is not stored, and an author without name or id is passed on as null.
                    StakeHolder existing = Stakeholders.Where(itm => itm.ID == id).SingleOrDefault();

                    stakeHolder = existing != null ? existing : new StakeHolder(id, name, category, true);
                }

                var from = thePost.Belongsto;

                var to = thePost.Belongsto;

                CommentPost post = new CommentPost(objectDictionary, stakeHolder, from, to);

                processComments.Add(post);
            }

            return processComments;
        }

        /// <summary>
        /// Merges a page of inbox threads into MailPosts and returns the threads handled by this
        /// call, new or updated, in input order. A thread new to MailPosts gets an opening comment
        /// made from its own message. The comments found in the JSON are then added to every
        /// thread, new or old, so AddComment decides how repeats are handled.
        /// </summary>
        public List<IMailPost> ProcessInboxPosts(Facebook.JsonArray postsArray)
        {
            // ResetMailPost sets MailPosts to null, so the list is re-created here.
            if (MailPosts == null)
                MailPosts = new List<IMailPost>();

            MailCommentIDComparer commentComparer = new MailCommentIDComparer();

            List<IMailPost> processInbox = new List<IMailPost>();

            foreach (JsonObject obj in postsArray)
            {
                // Creation time of the first comment in the JSON, used as the date of a new
                // thread's opening message.
                DateTime? conversationupdateTime = null;
                StakeHolder from = null;
                List<StakeHolder> to = new List<StakeHolder>();

                string subject = string.Empty, id = string.Empty;
                DateTime lastUpdatedTime = new DateTime();

                int unread = 0, total = 0;

                //fetch all the post details
                if (obj.ContainsKey("id")) id = obj["id"].ToString();

                if (obj.ContainsKey("from")) from = GetStakeholderForMailPost(obj["from"] as JsonObject);

                if (obj.ContainsKey("to"))
                {
                    // Recipients arrive wrapped in an object whose first value is the array; null
                    // entries are skipped.
                    JsonArray toObjects = (obj["to"] as JsonObject).Values.First() as JsonArray;
                    foreach (JsonObject item in toObjects)
                    {
                        if (item != null)
                        {
                            StakeHolder tovalue = GetStakeholderForMailPost(item);
                            to.Add(tovalue);
                        }
                    }
                }

                if (obj.ContainsKey("message")) subject = obj["message"].ToString();

                // Counts are parsed with int.Parse, which throws FormatException on a non-numeric
                // value; the "unseen" value is what MailPost receives as its total.
                if (obj.ContainsKey("unread")) unread = int.Parse(obj["unread"].ToString());

                if (obj.ContainsKey("unseen")) total = int.Parse(obj["unseen"].ToString());

                // Utils.ParseDate converts the Graph date string; without updated_time the thread
                // keeps default(DateTime).
                if (obj.ContainsKey("updated_time")) lastUpdatedTime = Utils.ParseDate(obj["updated_time"].ToString());


                //fetch each adn every comment on the post
                List<IMailComment> comments = new List<IMailComment>();

                if (obj.ContainsKey("comments") && obj["comments"] is JsonObject)
                {
                    JsonObject commentsValue = obj["comments"] as JsonObject;

                    JsonArray commentList = commentsValue.Values.First() as JsonArray;

                    if (commentList != null)
                    {

                        // Declared outside the loop, so a comment lacking a key reuses the value
                        // from the previous comment in this thread.
                        string commentid = string.Empty;
                        StakeHolder commemtstake = null;
                        string message = string.Empty;
                        DateTime createdTime = new DateTime();

                        foreach (JsonObject item in commentList)
                        {
                            if (item.ContainsKey("id")) commentid = item["id"].ToString();
                            if (item.ContainsKey("from")) commemtstake = GetStakeholderForMailPost(item["from"] as JsonObject);
                            if (item.ContainsKey("message")) message = item["message"].ToString();
                            if (item.ContainsKey("created_time")) createdTime = Utils.ParseDate(item["created_time"].ToString());

                            MailComment comment = new MailComment(commentid, commemtstake, message, createdTime);
                            comments.Add(comment);
                            // Only the first comment's time is kept.
                            if (!conversationupdateTime.HasValue)
                                conversationupdateTime = createdTime;
                        }
                    }
                }

                // SingleOrDefault assumes thread IDs are unique in MailPosts.
                IMailPost post = MailPosts.Where(itm => itm.ID == id).SingleOrDefault();

                if (post == null)
                {
                    post = new MailPost(id, from, to, subject, unread, total, lastUpdatedTime);
                    MailPosts.Add(post);

                    // Example: a new thread whose first listed comment was created at 10:05 gets
                    // its opening message dated 10:05; a thread without comments takes its
                    // updated_time.
                    var dateToAdd = conversationupdateTime.HasValue ? conversationupdateTime.Value : lastUpdatedTime;

                    var comment = new MailComment(id, from, subject, dateToAdd);
                    post.AddComment(comment);
                }
                else
                {
                    // Known threads keep their original opening message and only refresh time and
                    // counters.
                    post.UpdateData(lastUpdatedTime, unread, total);
                }



                foreach (var mailComment in comments)
                {
                    var comment = mailComment;
                    post.AddComment(comment);
                }

                // A thread that reports zero unread while still not read gets an explanatory
                // comment from the placeholder holder "0", stamped with the local current time.
                if (post.TotalUnread == 0 && post.Read == false)
                {
                    StakeHolder sender = new StakeHolder("0", "Facebook news feed reader", null, true, true);
                    MailComment tmpComment = new MailComment("0", sender, "it is possible there are new messages that facebook API didn't read. You might want to check facebook", DateTime.Now);
                    post.AddComment(tmpComment);
                }

                processInbox.Add(post);

            }

            return processInbox;
        }

        /// <summary>
        /// Covers Facebook posts of Stakeholders (not ExtendedStakeholders), the inbox and both
        /// notification sources; RSS feed posts are left to MarkRSSFeedPostsAsRead.
        /// </summary>
        public void MarkAllItemsAsRead()
        {
            MarkFacebookPostsAsRead(PostType.All);

            MarkInboxAsRead();

            MarkNotificationsAsRead();
        }

        public void MarkFacebookPostsAsRead(PostType type)
        {
            IEnumerable<IPost> posts;
            switch (type)
            {
                case PostType.All:
                    // Each case builds a lazy unread-only query. The loop below only flips flags
                    // and never adds or removes posts, so writing while enumerating the query is
                    // allowed.
                    posts = Stakeholders.SelectMany(itm => itm.AllPosts).Where(itm => !itm.Read);
                    break;
                // NewsFeed and WallFeed both mark the NewsAndWallFeeds list.
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    posts = Stakeholders.SelectMany(itm => itm.NewsAndWallFeeds).Where(itm => !itm.Read);
                    break;
                case PostType.Photo:
                    posts = Stakeholders.SelectMany(itm => itm.Photos).Where(itm => !itm.Read);
                    break;
                case PostType.Like:
                    posts = Stakeholders.SelectMany(itm => itm.Likes).Where(itm => !itm.Read);
                    break;
                case PostType.Status:
                    posts = Stakeholders.SelectMany(itm => itm.Statuses).Where(itm => !itm.Read);
                    break;
                case PostType.Note:
                    posts = Stakeholders.SelectMany(itm => itm.Notes).Where(itm => !itm.Read);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
            foreach (IPost item in posts)
            {
                item.Read = true;
            }
        }

        /// <summary>
        /// A null MailPosts, as left by ResetMailPost, is skipped.
        /// </summary>
        public void MarkInboxAsRead()
        {
            if (MailPosts != null)
            {
                var mails = MailPosts.Where(itm => !itm.Read);
                foreach (IMailPost item in mails)
                {
                    item.Read = true;
                }
            }
        }

        /// <summary>
        /// Works only on cached items, never the web, and asks for unread items so only those are
        /// touched.
        /// </summary>
        public void MarkNotificationsAsRead()
        {
            var posts = GetNotificationsFromCache(true);
            {
                foreach (IRSSPost item in posts)
                {
                    item.Read = true;
                }
            }
            var pagesNotifications = GetPagesNotificationsFromCache(true);
            {
                foreach (IRSSPost item in pagesNotifications)
                {
                    item.Read = true;
                }
            }
        }

        public void MarkRSSFeedPostsAsRead()
        {
            var posts = GetFeedsPostsFromCache(true);
            {
                foreach (IRSSPost item in posts)
                {
                    item.Read = true;
                }
            }
        }

        /// <summary>
        /// Sums UnreadItemsCount or TotalItemsCount over enabled feeds only. Example: feeds with 3
        /// and 5 unread items, the second disabled, give 3.
        /// </summary>
        public int GetRSSFeedsPostCount(bool unreadonly)
        {
            int count;

            count = FeedsContainer.GetFeeds().Where(feed => !feed.Disabled).Sum(feed => unreadonly ? feed.UnreadItemsCount : feed.TotalItemsCount);

            return count;
        }

        /// <summary>
        /// Counts posts of holders whose Disabled flag equals isDisabledMode, skipping hidden
        /// posts. The read test works as a switch: with unreadonly true, Read == false || Read !=
        /// true keeps only unread posts; with unreadonly false, Read == false || Read != false
        /// keeps every post.
        /// </summary>
        public int GetPostsCount(List<StakeHolder> holdersTosearching, PostType type, bool unreadonly, bool isDisabledMode)
        {
            switch (type)
            {
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    return
                        holdersTosearching.Where(s => (s.Disabled == isDisabledMode))
                            .SelectMany(s => s.NewsAndWallFeeds, (s, p) => p)
                            .Count(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden);
                case PostType.Photo:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Photos, (s, p) => p).Count(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden);
                case PostType.Like:
                    return
                        holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Likes, (s, p) => p).Count(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden);
                case PostType.Status:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Statuses, (s, p) => p).Count(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden);
                case PostType.Note:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Notes, (s, p) => p).Count(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden);
                case PostType.All:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.AllPosts, (s, p) => p).Count(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden);
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Same shape as GetPostsCount but always unread-only, and also skips posts matched by an
        /// active ignore filter. The shown test is a switch too:
        /// onlyNotDisplayedInsystemNotification true keeps only posts not yet shown, false keeps
        /// them all.
        /// </summary>
        public int GetPostsCountForSystemNotification(List<StakeHolder> holdersTosearching, PostType type, bool isDisabledMode, bool onlyNotDisplayedInsystemNotification)
        {
            // Materialized once so the per-post Any call does not re-run the filter query; a post
            // is excluded when its Contains accepts any active filter text.
            var filterText = GetIgnoreFilters(true).Select(itm => itm.FilterText).ToList();
            switch (type)
            {
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    return
                        holdersTosearching.Where(s => (s.Disabled == isDisabledMode))
                            .SelectMany(s => s.NewsAndWallFeeds, (s, p) => p)
                            .Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != onlyNotDisplayedInsystemNotification) && !itm.IsHidden && !filterText.Any(itm.Contains));
                case PostType.Photo:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Photos, (s, p) => p).Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != onlyNotDisplayedInsystemNotification) && !itm.IsHidden && !filterText.Any(itm.Contains));
                case PostType.Like:
                    return
                        holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Likes, (s, p) => p).Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != onlyNotDisplayedInsystemNotification) && !itm.IsHidden && !filterText.Any(itm.Contains));
                case PostType.Status:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Statuses, (s, p) => p).Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != onlyNotDisplayedInsystemNotification) && !itm.IsHidden && !filterText.Any(itm.Contains));
                case PostType.Note:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.Notes, (s, p) => p).Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != onlyNotDisplayedInsystemNotification) && !itm.IsHidden && !filterText.Any(itm.Contains));
                case PostType.All:
                    return holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(s => s.AllPosts, (s, p) => p).Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != onlyNotDisplayedInsystemNotification) && !itm.IsHidden && !filterText.Any(itm.Contains));
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Counts items in the cached user and page notification feeds. The Where repeats the
        /// unreadonly rule already passed to GetAllItemsFromCache, and
        /// notdisplayedInSystemNotificaionOnly true limits the count to items not yet shown.
        /// Example: 4 unread items of which 1 was shown give 4 by default and 3 with the flag set.
        /// </summary>
        public int GetNotificationCount(bool unreadonly, bool notdisplayedInSystemNotificaionOnly = false)
        {
            int count;
            count = 0;

            if (Notifications != null)
                count =
                    Notifications.GetAllItemsFromCache(unreadonly, false)
                                 .Where(itm => (!unreadonly || itm.Read == false) && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != notdisplayedInSystemNotificaionOnly))
                                 .Count();

            if (PagesNotifications != null)
            {
                count += PagesNotifications.Sum(feed => feed.GetAllItemsFromCache(unreadonly, false).Where(itm => (!unreadonly || itm.Read == false) && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != notdisplayedInSystemNotificaionOnly)).Count());
            }

            return count;
        }

        /// <summary>
        /// Counts unread threads; notdisplayedInSystemNotificaionOnly true also excludes threads
        /// already shown.
        /// </summary>
        public int GetInboxCountForSystemNotification(bool unreadonly, bool notdisplayedInSystemNotificaionOnly)
        {
            if (MailPosts != null)
                return MailPosts.Count(itm => itm.Read == false && (itm.DisplayedInSystemNotification == false || itm.DisplayedInSystemNotification != notdisplayedInSystemNotificaionOnly));
            else
                return 0;
        }

        public int GetInboxCount(bool unreadonly)
        {
            if (MailPosts != null)
                return unreadonly ? MailPosts.Count(itm => itm.Read == false) : MailPosts.Count; //this is not a miss, we save unread conversations while we remove each item to read. so when unreadonly=false (show all) we add the read ones
            else
                return 0;
        }

        /// <summary>
        /// Collects cached posts from all RSS feeds, keeps the count newest by Date, then regroups
        /// them by FeedName. LINQ's OrderBy is stable, so within each feed they stay newest first.
        /// A count of -1 means all posts.
        /// </summary>
        public IEnumerable<IRSSPost> GetTopRSSFeedsPosts(bool unreadonly, int count = -1)
        {
            List<IRSSPost> posts = new List<IRSSPost>(0);

            if (FeedsContainer != null)
                posts.AddRange(FeedsContainer.GetAllFeedsPostsFromCache(unreadonly).ToList());

            if (count == -1)
                count = posts.Count;

            return posts.OrderByDescending(itm => itm.Date).Take(count).OrderBy(itm => itm.FeedName);
        }

        /// <summary>
        /// Flattens every thread's Conversation into one newest-first list, unread only if asked.
        /// With doMarkAsShown it returns only comments not yet shown and flags them, but only when
        /// at least two minutes have passed since lastshowedNotification; inside that window the
        /// same comments come back on the next call. Returns an empty list when MailPosts is null.
        /// </summary>
        public IEnumerable<IMailComment> GetTopInboxMessagesComments(bool unreadonly, bool doMarkAsShown, int count = -1)
        {
            if (MailPosts != null)
            {
                IOrderedEnumerable<IMailComment> comments;
                if (unreadonly)
                    comments = MailPosts.SelectMany(itm => itm.Conversation).Where(itm => itm.Read == false).OrderByDescending(itm => itm.Created);
                else
                    comments = MailPosts.SelectMany(itm => itm.Conversation).OrderByDescending(itm => itm.Created);

                // A count of -1 means all; Count() enumerates the ordered query once more to get
                // it.
                if (count == -1)
                    count = comments.Count();

                List<IMailComment> result;

                if (doMarkAsShown)
                {
                    // ToList fixes the selection before the flags change, so setting
                    // DisplayedInSystemNotification does not alter the returned list.
                    result = comments.Where(itm => itm.DisplayedInSystemNotification == false).Take(count).ToList();
                    if (DateTime.Now.Subtract(lastshowedNotification).TotalMinutes >= 2)
                    {
                        foreach (IMailComment item in result)
                        {
                            item.DisplayedInSystemNotification = true;
                        }
                    }
                }
                else
                {
                    result = comments.Take(count).ToList();
                }
                return result;
            }
            else
                return new List<IMailComment>(0);
        }

        /// <summary>
        /// Selects visible posts of the given type from holders matching isDisabledMode, drops
        /// posts hit by an active ignore filter, and applies the same unreadonly switch as
        /// GetPostsCount. The result is sorted newest first by CreatedOrUpdatedDate and
        /// materialized as a list. doMarkAsShown both limits it to posts not yet shown and flags
        /// them, using a one-minute window instead of the inbox's two.
        /// </summary>
        public IEnumerable<IPost> GetTopFacebookPosts(List<StakeHolder> holdersTosearching, PostType type, bool unreadonly, bool isDisabledMode, bool doMarkAsShown, int count = -1)
        {
            IEnumerable<IPost> result;
            var filterText = GetIgnoreFilters(true).Select(itm => itm.FilterText).ToList();



            switch (type)
            {
                case PostType.NewsFeed:
                case PostType.WallFeed:
                    result = holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(p => p.NewsAndWallFeeds).Where(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden && !filterText.Any(itm.Contains));
                    break;
                case PostType.Photo:
                    result = holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(p => p.Photos).Where(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden && !filterText.Any(itm.Contains));
                    break;
                case PostType.Like:
                    result = holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(p => p.Likes).Where(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden && !filterText.Any(itm.Contains));
                    break;
                case PostType.Status:
                    result = holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(p => p.Statuses).Where(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden && !filterText.Any(itm.Contains));
                    break;
                case PostType.Note:
                    result = holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(p => p.Notes).Where(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden && !filterText.Any(itm.Contains));
                    break;
                case PostType.All:
                    result = holdersTosearching.Where(s => (s.Disabled == isDisabledMode)).SelectMany(p => p.AllPosts).Where(itm => (itm.Read == false || itm.Read != unreadonly) && !itm.IsHidden && !filterText.Any(itm.Contains));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            // With count -1 the limit is the size before the not-yet-shown filter, which is at
            // least as large as what remains, so Take keeps everything.
            if (count == -1)
                count = result.Count();

            result = result.Where(itm => !doMarkAsShown || itm.DisplayedInSystemNotification == false).OrderByDescending(itm => itm.CreatedOrUpdatedDate).Take(count).ToList();

            if (doMarkAsShown)
            {
                if (DateTime.Now.Subtract(lastshowedNotification).TotalMinutes >= 1)
                {
                    foreach (IPost item in result)
                    {
                        item.DisplayedInSystemNotification = true;
                    }
                }
            }
            return result;
        }

        #region Inbox

        /// <summary>
        /// Drops all threads; the readers below treat null as an empty inbox and ProcessInboxPosts
        /// starts a new list.
        /// </summary>
        public void ResetMailPost()
        {
            MailPosts = null;
        }

        /// <summary>
        /// Same unreadonly switch as GetPostsCount: true gives unread threads, false gives all of
        /// them.
        /// </summary>
        public List<IMailPost> GetInboxItems(bool unreadonly)
        {
            if (MailPosts == null)
                return new List<IMailPost>(0);
            else
                return MailPosts.Where(itm => (itm.Read == false || itm.Read != unreadonly)).ToList();
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Fetches fresh items from the web through the notification feed. When no feed is set it
        /// returns null, not an empty list, after a message box unless suppressErrorDisplay is
        /// true, so callers must handle null.
        /// </summary>
        public List<IRSSPost> GetNotifications(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            if (Notifications != null)
            {
                return Notifications.GetAllItemsFromWeb(onlyUnreadItems, suppressErrorDisplay, showHiddenPosts).ToList();
            }
            else
            {
                if (!suppressErrorDisplay)
                    MessageShow.ShowMessage(this, "Notification Feed was not set.", "Unable to refresh Notifications", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
        }

        /// <summary>
        /// Cache-only counterpart: never touches the web and returns an empty list instead of null.
        /// </summary>
        public List<IRSSPost> GetNotificationsFromCache(bool onlyUnreadItems)
        {
            return Notifications == null ? new List<IRSSPost>(0) : Notifications.GetAllItemsFromCache(onlyUnreadItems, false).ToList();
        }

        /// <summary>
        /// The first call creates a UTF-8 feed titled "My Facebook Notifications"; later calls only
        /// replace the URL, so isPrivate has no effect once the feed exists.
        /// </summary>
        public void SetNotificationLink(string url, bool isPrivate)
        {
            Encoding encoding = Encoding.UTF8;
            if (Notifications == null)
                Notifications = new RSSFeed(url, isPrivate, false, encoding, "My Facebook Notifications", 0);
            else
            {
                Notifications.RSSUrl = url;
            }
        }

        private void Notifications_RSSReadingError(object sender, RSSErrorArgs e)
        {
            MessageShow.ShowException(this, e.RSSException, false);
        }

        #endregion

        #region RSSFeeds

        /// <summary>
        /// Reads every page feed from the web and concatenates their items; as with
        /// GetNotifications, a null list gives null plus an optional message.
        /// </summary>
        public List<IRSSPost> GetPagesNotifications(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            if (PagesNotifications != null)
            {
                return PagesNotifications.SelectMany(itm => itm.GetAllItemsFromWeb(onlyUnreadItems, suppressErrorDisplay, showHiddenPosts)).ToList();
            }
            else
            {
                if (!suppressErrorDisplay)
                    MessageShow.ShowMessage(this, "Pages Notification Feed was not set.", "Unable to refresh Pages Notifications", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
        }

        public List<IRSSPost> GetPagesNotificationsFromCache(bool onlyUnreadItems)
        {
            return PagesNotifications == null ? new List<IRSSPost>(0) : PagesNotifications.SelectMany(itm => itm.GetAllItemsFromCache(onlyUnreadItems, false)).ToList();
        }

        /// <summary>
        /// No duplicate check is made, so calling twice with the same URL adds two feeds. Unlike
        /// SetNotificationLink, the third RSSFeed argument is true here.
        /// </summary>
        public void AddNewPageNotificationLink(string pagename, string url, bool isPrivate)
        {
            Encoding encoding = Encoding.UTF8;
            if (PagesNotifications == null)
                PagesNotifications = new List<IRSSFeed>(1);

            PagesNotifications.Add(new RSSFeed(url, isPrivate, true, encoding, pagename, 0));
        }

        public void DeletePageNotificationLink(IRSSFeed feed)
        {
            if (PagesNotifications != null)
                if (PagesNotifications.Contains(feed))
                    PagesNotifications.Remove(feed);
        }

        private void PageNotifications_RSSReadingError(object sender, RSSErrorArgs e)
        {
            MessageShow.ShowException(this, e.RSSException, false);
        }

        #endregion

        #region categories

        /// <summary>
        /// Only holders in Stakeholders are cleared; ExtendedStakeholders and the Categories list
        /// itself are left as they are.
        /// </summary>
        public void ClearCategories()
        {
            foreach (StakeHolder itm in Stakeholders)
            {
                itm.ClearCategories();
            }
        }

        /// <summary>
        /// Duplicates are found with BindingList.Contains, which uses the category's Equals; a
        /// duplicate shows an error box and is not added. Adding raises the BindingList's
        /// ListChanged event for bound controls.
        /// </summary>
        public void AddCategory(ICategory category)
        {
            if (Categories == null)
                Categories = new BindingList<ICategory>();

            if (Categories.Contains(category))
            {
                var message = string.Format("The category {0} already exists.", category.CategoryName);
                MessageShow.ShowMessage(this, message, "Can't add category", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Categories.Add(category);
        }

        /// <summary>
        /// A category still holding users or pages is refused with an error box; an empty one is
        /// removed, and removing one not in the list does nothing.
        /// </summary>
        public void RemoveCategory(ICategory category)
        {
            if (Categories == null)
                Categories = new BindingList<ICategory>();

            if (category.StakeHoldersCount > 0)
            {
                var message = string.Format("The category {0} has {1} user/pages in it. Can't delete the category", category.CategoryName, category.StakeHoldersCount);
                MessageShow.ShowMessage(this, message, "Can't delete category", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Categories.Remove(category);
        }

        /// <summary>
        /// Iterator method: the null check and list creation run only when enumeration starts, not
        /// at the call.
        /// </summary>
        public IEnumerable<ICategory> GetCategories()
        {
            if (Categories == null)
                Categories = new BindingList<ICategory>();

            foreach (var item in Categories)
            {
                yield return item;
            }
        }

        /// <summary>
        /// No null or range check is made; an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ICategory GetCategoryAt(int i)
        {
            return Categories[i];
        }

        #endregion

        #region FBReader.Items

        private IEnumerable<StakeHolder> GetActiveStakeholder()
        {
            return Stakeholders.Where(holder => !holder.Disabled);
        }

        private IEnumerable<StakeHolder> GetActiveStakeholderThatNeedRefresh()
        {
            return Stakeholders.Where(holder => !holder.Disabled
                                      && ((holder.IsLikesRefreshNeeded || holder.IsNotesRefreshNeeded || holder.IsStatusesRefreshNeeded || holder.IsPhotosRefreshNeeded)
                                          || holder.IsWallFeedRefreshNeeded
                                      )
                                );
        }

        /// <summary>
        /// Only removes from Stakeholders; a holder kept in ExtendedStakeholders stays there.
        /// </summary>
        public void DeleteStakeHolder(StakeHolder holder)
        {
            if (Stakeholders.Contains(holder))
                Stakeholders.Remove(holder);
        }

        /// <summary>
        /// Calls ResetLists on each news-feed holder but keeps the holders, while the extended
        /// holders are discarded outright.
        /// </summary>
        public void ResetStakeholders()
        {
            foreach (var stakeHolder in Stakeholders)
            {
                stakeHolder.ResetLists();
            }
            ExtendedStakeholders = new List<StakeHolder>(0);
        }

        /// <summary>
        /// Copies the database file to the first backup name not yet taken. Example: if the plain
        /// backup name and "(1)" exist, the loop tries "(1)", then "(2)", and copies to "(2)".
        /// </summary>
        public void BackupDB()
        {
            if (File.Exists("Db.dat"))
            {
                string destfile = "db backup pre 0.1.2.3.0.Dat";
                int counter = 1;
                while (File.Exists(destfile))
                {
                    destfile = string.Format("db backup pre 0.1.2.3.0 ({0}).Dat ", counter);
                    counter++;
                }

                File.Copy("DB.dat", destfile, true);
            }
        }
        /// <summary>
        /// Brings loaded data up to the current shape: creates any null holder lists and lets each
        /// holder create its own missing lists through InitilizeListsIfNeeded. Legacy posts in
        /// Posts and in each extended holder's Posts are cast to NewsFeedPost; a post of another
        /// type raises InvalidCastException, which is shown while the loop goes on.
        /// </summary>
        public void UpdateDatabase()
        {
            if (Stakeholders == null)
                Stakeholders = new List<StakeHolder>();

            if (ExtendedStakeholders == null)
                ExtendedStakeholders = new List<StakeHolder>();

            if (Friends == null)
                Friends = new List<StakeHolder>();

            if (WereFriends == null)
                WereFriends = new List<StakeHolder>();

            foreach (var item in Stakeholders)
            {
                var holder = item;
                holder.InitilizeListsIfNeeded();
            }

            if (Posts != null && Posts.Count > 0)
            {
                foreach (var item in Posts)
                {
                    var post = item;
                    try
                    {
                        var t = (NewsFeedPost)post;
                    }
                    catch (Exception ex)
                    {
                        MessageShow.ShowException(this, ex,false);
                    }
                }
            }


            foreach (var item in ExtendedStakeholders)
            {
                var holder = item;

                if (holder.Posts != null)
                {
                   
                    foreach (var rr in holder.Posts)
                    {
                        var post = rr;
                        try
                        {
                            var t = (NewsFeedPost)post;
                        }
                        catch (Exception ex)
                        {
                            MessageShow.ShowException(this, ex,false);
                        }
                    }
                }

                holder.InitilizeListsIfNeeded();
            }

        }

        /// <summary>
        /// Writes this object to facebookfileName. The two non-serialized containers are written
        /// separately, each only when it has content, the pages data always under
        /// PagesInsightsData.dat; an empty container leaves any earlier file untouched.
        /// </summary>
        public void SerializeToBinaryFile(string facebookfileName, string RSSFileName)
        {
            FBReader.Util.Utils.SerializeToBinaryFile<Containers>(this, facebookfileName, false);
            if (FeedsContainer.FeedsCount > 0)
            {
                FeedsContainer.SerializeToBinaryFile(RSSFileName);
            }
            if (pagesContainer.Pages.Count > 0)
            {
                pagesContainer.SerializeToBinaryFile("PagesInsightsData.dat");
            }
        }

        /// <summary>
        /// Reverses SerializeToBinaryFile: the object is read first, then the two containers that
        /// binary serialization skipped are read from their own files and attached, since they are
        /// null after deserialization. lastshowedNotification comes back as DateTime.MinValue, and
        /// UpdateDatabase is not called here.
        /// </summary>
        public static Containers DeSerializeBinaryFile(string facebookfileName, string RSSFileName)
        {
            Containers result;
            result = FBReader.Util.Utils.DeSerializeBinaryFile<Containers>(facebookfileName, false);
            result.rssfeeds = FBReader.Util.Utils.DeSerializeBinaryFile<RSSFeedsContainer>(RSSFileName, false);
            result.pagesContainer = FBReader.Util.Utils.DeSerializeBinaryFile<PagesContainer>("PagesInsightsData.dat", false);
            return result;
        }

        #endregion

        #region filters

        /// <summary>
        /// Each filter receives this container and is appended to UserFilters, which must not be
        /// null.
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

        #endregion

        #region IgnoreFilters

        /// <summary>
        /// Creates the list on demand for loaded data. With onlyActive the result is a lazy view,
        /// so filters toggled later show up on the next enumeration.
        /// </summary>
        public IEnumerable<IgnorePostFilter> GetIgnoreFilters(bool onlyActive = false)
        {
            if (IgnoreFilters == null)
                IgnoreFilters = new List<IgnorePostFilter>();

            if (!onlyActive)
                return IgnoreFilters;
            else
                return IgnoreFilters.Where(itm => itm.ActiveFilter);
        }

        public void DeleteIgnoreFilter(IgnorePostFilter filter)
        {
            if (IgnoreFilters == null)
                IgnoreFilters = new List<IgnorePostFilter>();

            if (IgnoreFilters.Contains(filter))
                IgnoreFilters.Remove(filter);
        }

        /// <summary>
        /// No duplicate check is made; the same text can be added twice.
        /// </summary>
        public IgnorePostFilter AddNewIgnoreFilter(string filtertext)
        {
            if (IgnoreFilters == null)
                IgnoreFilters = new List<IgnorePostFilter>();

            IgnorePostFilter filter = new IgnorePostFilter(this, filtertext);
            IgnoreFilters.Add(filter);
            return filter;
        }

        #endregion

        #region RSSFollowUps


        /// <summary>
        /// Merges follow-up posts from the RSS feeds with cached user and page notifications marked
        /// FollowUp and not ignored. Union drops items that are equal under default equality, and
        /// the result is sorted newest first.
        /// </summary>
        public List<IRSSPost> GetAllRSSFollowUpPosts()
        {
            var rssList = FeedsContainer.GetAllFollowUpPosts();
            var fbUserFeeds = GetNotificationsFromCache(false).Where(itm => itm.FollowUp && !itm.IgnoreThisPost);
            var fbPagesFeeds = GetPagesNotificationsFromCache(false).Where(itm => itm.FollowUp && !itm.IgnoreThisPost);
            return fbUserFeeds.Union(fbPagesFeeds).Union(rssList).OrderByDescending(itm => itm.Date).ToList();
        }

        #endregion

        #region RSSFeeds

        /// <summary>
        /// Fetches from the web for every feed and creates an empty container on demand; disabled
        /// feeds are not filtered out here, unlike in GetRSSFeedsPostCount.
        /// </summary>
        public List<IRSSPost> GetFeedsPosts(bool onlyUnreadItems, bool suppressErrorDisplay, bool showHiddenPosts = false)
        {
            if (FeedsContainer == null)
                FeedsContainer = new RSSFeedsContainer();

            return FeedsContainer.GetFeeds().SelectMany(feed => feed.GetAllItemsFromWeb(onlyUnreadItems, suppressErrorDisplay, showHiddenPosts)).ToList();
        }

        public List<IRSSPost> GetFeedsPostsFromCache(bool onlyUnreadItems)
        {
            return FeedsContainer == null ? new List<IRSSPost>(0) : FeedsContainer.GetFeeds().SelectMany(feed => feed.GetAllItemsFromCache(onlyUnreadItems, false)).ToList();
        }

        public void AddNewFeed(IRSSFeed feed)
        {
            if (FeedsContainer == null)
                FeedsContainer = new RSSFeedsContainer();
            FeedsContainer.AddFeed(feed);
        }

        /// <summary>
        /// Only deletes a feed the container currently lists; a null container or an unknown feed
        /// is ignored.
        /// </summary>
        public void Deletefeed(IRSSFeed feed)
        {
            if (FeedsContainer != null)
                if (FeedsContainer.GetFeeds().Contains(feed))
                    FeedsContainer.DeleteFeed(feed);
        }

        #endregion
    }
}
