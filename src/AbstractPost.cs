/*
 * Wraps one stream item, whose raw fields are held in a case-insensitive dictionary, and derives
 * display values from it: title, type, links, timestamps with optional time-zone shifting,
 * monitoring state and comment counts. The constructor copies every field, turning JSON arrays and
 * objects into built objects through Utils.BuildObject. It also records the sender's and
 * receiver's IDs, names and links, and can register the post with the holder it belongs to.
 * Reading HTMLContent runs GenerateHTMLContent, which joins a header link row, holder links, a
 * body chosen by the "type" field, tag links and the comments into one aligned paragraph. The
 * Comments setter carries read state forward from stored comments with matching IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Facebook;
using System.Text.RegularExpressions;

namespace FBReader.Core
{
    using FBReader.Core.Interfaces;
    using FBReader.Util;

    ///<summary>
    ///    Class for items found in the stream.
    ///</summary>
    [Serializable]
    public abstract class AbstractPost : IPost, IDisplayedInSystemNotification
    {
        #region Constants and Fields

        /// <summary>
        ///     For counting the comments.
        /// </summary>
        protected int alreadyReadCommentsCount;

        /// <summary>
        ///     Who the post belongs to. NOT from whom the post was made.
        /// </summary>
        private string toStakeHolderName;

        /// <summary>
        /// From whom the post was made.
        /// </summary>
        private string fromStakeHolderName;

        /// <summary>
        ///     The comments of this post.
        /// </summary>
        private IEnumerable<CommentPost> theComments;

        /// <summary>
        ///     The comments of this post that arrived during app running NOT starting.
        /// </summary>
        [NonSerialized]
        private IEnumerable<CommentPost> theTransientComments;

        /// <summary>
        /// Set from the "id" field in the constructor and left null when that field is absent.
        /// FacebookLink, GetPostLink and AddHeaderLink split it on '_' and only build a permalink
        /// when there are exactly two parts.
        /// </summary>
        public string ID { get; protected set; }

        /// <summary>
        ///     Typically used for display purposes.
        /// </summary>
        public string Creator
        {
            get
            {
                // Returns the sender's name, not the name of the wall owner.
                return FromStakeHolderName;
            }
        }

        /// <summary>
        /// The constructor does not fill these holder objects; it copies only the name, ID and link
        /// of its holder arguments into the separate string properties.
        /// </summary>
        public FacebookStakeholder ToStakeHolder { get; set; }
        public FacebookStakeholder FromStakeHolder { get; set; }
        public string FromStakeHolderLink { get; set; }
        public string FromStakeholderID { get; set; }
        public string ToStakeholderID { get; set; }
        /// <summary>
        /// The constructor turns this on for a positive monitoredDays; SetMonitorStatus can change
        /// it later.
        /// </summary>
        public bool DoMonitor { get; set; }

        public bool IsMonitored
        {
            get
            {
                // Needs both the flag and a positive day count, so DoMonitor true with
                // MonitoredDays 0 counts as not monitored.
                return this.DoMonitor && this.MonitoredDays > 0;
            }
        }

        public bool IsStillMonitored
        {
            get
            {
                // Also requires that the window worked out by MonitoringHasPassed has not yet
                // ended.
                return this.IsMonitored && !this.MonitoringHasPassed();
            }
        }

        public int MonitoredDays { get; set; }
        public string ToStakeHolderLink { get; set; }

        public string ToStakeHolderName
        {
            get
            {
                return toStakeHolderName;
            }

            set
            {
                this.toStakeHolderName = value;
            }
        }

        public string FromStakeHolderName
        {
            get
            {
                return this.fromStakeHolderName;
            }

            set
            {
                this.fromStakeHolderName = value;
            }
        }

        public string Created
        {
            get
            {
                // Returns the raw created_time text, or empty when the field is missing. The date
                // properties treat empty as "no date". The key lookup ignores case because Columns
                // uses a case-insensitive comparer.
                return this.Columns.ContainsKey("created_time") ? this.Columns["created_time"].ToString() : string.Empty;
            }
        }

        public string Updated
        {
            get
            {
                return this.Columns.ContainsKey("updated_time") ? this.Columns["updated_time"].ToString() : string.Empty;
            }
        }

        public DateTime CreatedDateLocalized
        {
            get
            {
                // A missing time gives a DateTime of zero ticks instead of a parse error.
                // Otherwise the text is parsed and, when localization is on and a zone is set, the
                // zone's offset is added; for example, an offset of +2 hours turns 10:00 into
                // 12:00.
                string createdTime = this.Created;

                if (string.IsNullOrEmpty(createdTime))
                {
                    return new DateTime(0);
                }

                DateTime dt = createdTime.ParseDate();

                if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization
                    && CoreShared.ApplicationSettings.LocalTimeZone != null)
                {
                    // The offset is computed for the parsed instant itself, so a date that falls
                    // in daylight-saving time gets that period's offset.
                    var utcOffset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(dt);

                    return dt.Add(utcOffset);
                }

                return dt;
            }
        }

        public DateTime UpdatedDateLocalized
        {
            get
            {
                // Follows the same rules as CreatedDateLocalized, but reads updated_time.
                string updatedTime = this.Updated;

                if (string.IsNullOrEmpty(updatedTime))
                {
                    return new DateTime(0);
                }

                DateTime dt = updatedTime.ParseDate();

                if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization
                    && CoreShared.ApplicationSettings.LocalTimeZone != null)
                {
                    var utcOffset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(dt);

                    return dt.Add(utcOffset);
                }

                return dt;
            }
        }

        public virtual string Title
        {
            get
            {
                // The first field present wins, in this order: message, story, caption,
                // description. If none is present the result is empty. Contains and ToString
                // search and show this value.
                if (this.Columns.ContainsKey("message"))
                {
                    return this.Columns["message"].ToString();
                }

                if (this.Columns.ContainsKey("story"))
                {
                    return this.Columns["story"].ToString();
                }

                if (this.Columns.ContainsKey("caption"))
                {
                    return this.Columns["caption"].ToString();
                }
                if (this.Columns.ContainsKey("description"))
                {
                    return this.Columns["description"].ToString();
                }

                return string.Empty;
            }
        }

        public string FaceBookType
        {
            get
            {
                // GenerateHTMLContent compares this raw value against video, link, photo, status
                // and swf to pick the body layout.
                if (this.Columns.ContainsKey("type"))
                {
                    return this.Columns["type"].ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///     All columns/fields of this post
        /// </summary>
        public Dictionary<string, object> Columns { get; protected set; }

        /// <summary>
        ///     Id of the source.
        /// </summary>
        public FacebookStakeholder Belongsto { get; set; }

        string IPost.Type
        {
            // These explicit IPost members map interface names onto the columns; picture and link
            // give an empty string when their fields are missing.
            get { return this.FaceBookType; }
        }

        string IPost.Picture
        {
            get { return this.Columns.ContainsKey("picture") ? this.Columns["picture"].ToString() : string.Empty; }
        }

        string IPost.Link
        {
            get { return this.Columns.ContainsKey("link") ? this.Columns["link"].ToString() : string.Empty; }
        }

        FacebookStakeholder IPost.BelongsTo
        {
            get { return this.Belongsto; }
        }

        /// <summary>
        ///     Html content converted to a string.
        /// </summary>
        public string HTMLContent
        {
            get
            {
                // The HTML is rebuilt on every read, with no caching, and building it can make the
                // owning holder refresh its data.
                return this.GenerateHTMLContent();
            }
        }

        /// <summary>
        ///     Has this Post been read?
        /// </summary>
        public bool Read { get; set; }

        /// <summary>
        /// A plain flag with no logic in this class.
        /// </summary>
        public bool FollowUp { get; set; }

        /// <summary>
        ///     The date this Post was first added to our list of posts.
        /// </summary>
        public DateTime FirstAddedDate { get; set; }

        /// <summary>
        /// The constructor sets both AddedDate and FirstAddedDate to the current local time.
        /// MonitoringHasPassed falls back to FirstAddedDate when the post has no created time.
        /// </summary>
        public DateTime AddedDate { get; set; }

        ///<summary>
        ///    The type of this post: Freeform, Flagged or other custom types.
        ///</summary>
        public PostType PostType { get; protected set; }

        /// <summary>
        /// A plain flag with no logic in this class.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        ///     The comments to this Post.
        /// </summary>
        public IEnumerable<CommentPost> Comments
        {
            get
            {
                // Created on first read, so a new post gives an empty sequence instead of null.
                return this.theComments ?? (this.theComments = new List<CommentPost>(0));
            }

            set
            {
                // For each incoming comment, finds the last stored comment with the same ID and
                // copies its monitored days, read date, first-added date and read flag onto the
                // new object. Example: stored comment "c1" has Read true and the new batch has
                // "c1" with Read false, so the new one becomes read. Stored comments missing from
                // the batch are dropped.
                foreach (CommentPost commentPost in value)
                {
                    CommentPost storedComment =
                        this.Comments.LastOrDefault(itm => itm.ID == commentPost.ID);
                    if (storedComment != null)
                    {
                        //First enter are always new and therefore need this values set.
                        commentPost.MonitoredDays = storedComment.MonitoredDays;
                        commentPost.CommentsReadDate = storedComment.CommentsReadDate;
                        commentPost.FirstAddedDate = storedComment.FirstAddedDate;
                        commentPost.Read = storedComment.Read;
                    }
                }

                // The list is swapped only after the loop, so every lookup above searches the old
                // comments rather than the new batch.
                this.theComments = value;
            }
        }

        public int CommentsCount
        {
            get
            {
                // Count() enumerates the whole sequence on each call.
                return this.Comments.Count();
            }
        }

        /// <summary>
        ///     The comments of this post that arrived during app running NOT starting.
        /// </summary>
        public IEnumerable<CommentPost> TransientComments
        {
            get
            {
                // The backing field is not serialized, so this is null after deserialization;
                // TransientCommentsCount treats null as zero.
                return this.theTransientComments;
            }

            set
            {
                this.theTransientComments = value;
            }
        }

        /// <summary>
        ///     Comments that have still not read.
        /// </summary>
        public int UnreadCommentsCount
        {
            get
            {
                // The number of comments with Read false, minus alreadyReadCommentsCount. The
                // constructor sets that counter to 0, so with 5 comments of which 2 are read, the
                // result is 3.
                return this.Comments.Count(post => !post.Read) - this.alreadyReadCommentsCount;
            }
        }

        public int NotDisplayedInNotifcationToastCount
        {
            get
            {
                // Counts comments not yet flagged as shown in a system notification;
                // MarkAllCommentsAsRead sets that flag on every unread comment.
                return this.Comments.Count(post => !post.DisplayedInSystemNotification);
            }
        }

        public IEnumerable<CommentPost> UnreadComments
        {
            get
            {
                // A lazy query, so each enumeration reflects the Read flags at that moment.
                return this.Comments.Where(post => !post.Read);
            }
        }

        public int TransientCommentsCount
        {
            get
            {
                return this.TransientComments != null ? this.TransientComments.Count() : 0;
            }
        }

        public DateTime? CommentsReadDate { get; set; }

        public bool IsPossiblyNotallowToCommentOn
        {
            get
            {
                // Always false; nothing in this class checks whether commenting is allowed.
                return false;
            }
        }

        /// <summary>
        /// The enum's name is written directly into ALIGN and align attributes, so Left, Center and
        /// Right serve as HTML alignment values.
        /// </summary>
        public AlignmentOptions TextAlignment { get; set; }

        public DateTime NewestCreatedOrUpdatedDate
        {
            get
            {
                // Starts at zero ticks, takes the parsed updated time, then replaces it with the
                // created time if that is later. With created 10:00 and updated 12:00 the result
                // is 12:00; with both missing it stays at zero ticks. No time-zone shift is
                // applied.
                DateTime newest = new DateTime(0);

                if (!string.IsNullOrEmpty(this.Updated))
                {
                    newest = this.Updated.ParseDate();
                }

                if (!string.IsNullOrEmpty(this.Created))
                {
                    var newcreate = this.Created.ParseDate();

                    if (newcreate > newest)
                    {
                        newest = newcreate;
                    }
                }

                return newest;
            }
        }

        public string CreatedOrUpdatedDate
        {
            get
            {
                // Prefers the created text and falls back to the updated text, which may itself be
                // empty.
                return !string.IsNullOrEmpty(this.Created) ? this.Created : this.Updated;
            }
        }

        public DateTime CreatedOrUpdatedDateLocalized
        {
            get
            {
                // Unlike CreatedDateLocalized there is no zero-ticks shortcut here, so when both
                // fields are missing the empty string goes straight to ParseDate.
                string createdOrUpdated = !string.IsNullOrEmpty(this.Created) ? this.Created : this.Updated;
                var dt = createdOrUpdated.ParseDate();

                if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization
                    && CoreShared.ApplicationSettings.LocalTimeZone != null)
                {
                    var utcOffset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(dt);
                    return dt.Add(utcOffset);
                }

                return dt;
            }
        }

        /// <summary>
        /// MarkAllCommentsAsRead sets this flag on comments; for the post itself it is only stored
        /// here.
        /// </summary>
        public bool DisplayedInSystemNotification { get; set; }

        /// <summary>
        ///     How many times was this post popuped up.
        /// </summary>
        public byte ShowedInPopupCount { get; set; }

        public string FacebookLink
        {
            get
            {
                 // A two-part ID such as "111_222" gives a permalink with story_fbid=222 and
                 // id=111. IDs with no underscore, or with more than one, fall back to the link
                 // column and then to an empty string.
                 var idParts = this.ID.Split('_');

                if (idParts.Count()==2)
                {
                    return String.Format("http://www.facebook.com/permalink.php?story_fbid={0}&id={1}", idParts[1], idParts[0]);
                }

                if (this.Columns.ContainsKey("link"))
                {
                  return  this.Columns["link"].ToString();
                	}
                return string.Empty;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes its text from story, else message, else caption. The second story branch can never
        /// be reached because the first one already catches that key. The result is true when the
        /// text contains a double quote followed by " on", " likes ", or " is now friends with ".
        /// These patterns hold no regex metacharacters, so they work as plain substring tests.
        /// </summary>
        protected virtual bool CustomChecks()
        {
            string text = string.Empty;
            if (this.Columns.ContainsKey("story"))
            {
                text = this.Columns["story"].ToString();
            }
            else if (this.Columns.ContainsKey("message"))
            {
                text = this.Columns["message"] as string;
            }
            else if (this.Columns.ContainsKey("story"))
            {
                text = this.Columns["story"] as string;
            }
            else
            {
                if (this.Columns.ContainsKey("caption"))
                {
                    text = this.Columns["caption"] as string;
                }
            }

            return Regex.IsMatch(text, "\" on") || Regex.IsMatch(text, " likes ")
                   || Regex.IsMatch(text, " is now friends with ");
        }

        /// <summary>
        /// Copies the fields, then fills the holder data, then optionally registers the post.
        /// fromholder and toholder are dereferenced unconditionally, and belongsto is used when
        /// addtoList is true. Because Columns ignores case, two incoming keys that differ only by
        /// case make Add throw.
        /// </summary>
        protected AbstractPost(
            Dictionary<string, object> postDicItems,
            FacebookStakeholder fromholder, 
            FacebookStakeholder toholder,
            FacebookStakeholder belongsto,
            bool addtoList,
            IEqualityComparer<IPost> postcomparer,
            PostType type,
            int monitoredDays)
        {
            this.alreadyReadCommentsCount = 0;
            this.Read = false;
            this.AddedDate = DateTime.Now;
            this.FirstAddedDate = DateTime.Now;
            this.Columns = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            if (postDicItems.ContainsKey("id"))
            {
                // Uses "as string", so a non-string id leaves ID null.
                this.ID = postDicItems["id"] as string;
            }

            foreach (KeyValuePair<string, object> column in postDicItems)
            {
                //Trying to find out the datatype.
                object val = column.Value;
                // Each JSON array element is built with the parent key and the results are stored
                // as a list. A JSON object is built whole, and any other value is stored
                // unchanged.
                if (val is JsonArray)
                {
                    val = (val as JsonArray).Cast<object>().Select(element => Utils.BuildObject(column.Key, element)).ToList();
                }
                else if (val is JsonObject)
                {
                    val = Utils.BuildObject(column.Key, val as JsonObject);
                }

                this.Columns.Add(column.Key, val);
            }

            // Only the IDs, names and links are kept; the holder objects are not stored on the
            // post.
            this.FromStakeholderID = fromholder.FBID;
            this.fromStakeHolderName = fromholder.Name;
            this.FromStakeHolderLink = fromholder.FBLink;
            this.ToStakeholderID = toholder.FBID;
            this.toStakeHolderName = toholder.Name;
            this.ToStakeHolderLink = toholder.FBLink;
            this.Belongsto = belongsto;
            this.PostType = type;
            this.MonitoredDays = monitoredDays;
            // Monitoring is switched on only for a positive day count; zero or a negative number
            // leaves it off.
            this.DoMonitor = monitoredDays > 0;

            // Registration comes after every field is set, so AddPost receives a filled post. A
            // subclass constructor body still runs after this point, so fields set there are not
            // ready yet when AddPost sees the post.
            if (addtoList)
            {
                this.Belongsto.AddPost(this, postcomparer);
            }
        }

        /// <summary>
        /// Returns empty when the sender and receiver IDs match, as with a post on one's own wall.
        /// Otherwise it returns the ToStakeHolder name, which is empty while that object is unset.
        /// </summary>
        private string CustomToStakeHolderName()
        {
            if (this.FromStakeholderID.Equals(this.ToStakeholderID))
            {
                return string.Empty;
            }

            return this.ToStakeHolder != null ? this.ToStakeHolder.Name : string.Empty;
        }

        private string CustomFromStakeHolderName()
        {
            // Returns empty while FromStakeHolder is unset, which the constructor never sets.
            return this.FromStakeHolder != null ? this.FromStakeHolder.Name : string.Empty;
        }

        private bool MonitoringHasPassed()
        {
            // The window starts at the parsed created time, or FirstAddedDate when there is none,
            // and lasts MonitoredDays days. It has passed once its end is before the local current
            // time. Example: created 3 days ago with MonitoredDays 2 means it ended a day ago, so
            // the result is true.
            return (!string.IsNullOrEmpty(this.Created) ? this.Created.ParseDate() : this.FirstAddedDate).AddDays(this.MonitoredDays) < DateTime.Now;
        }

        /// <summary>
        /// Replaces tags with links.
        /// </summary>
        protected virtual void ReplaceTags(StringBuilder text)
        {
            // For each story_tags entry, the first tag's name and id make a profile link. Every
            // occurrence of the HTML-encoded name anywhere in the builder, header included, is
            // then replaced with that link. The names match because body text is encoded with the
            // same WebUtility.HtmlEncode in EncodeText.
            if (this.Columns.ContainsKey("story_tags"))
            {
                try
                {
                    //NOTE: this assumes story_tags returns a dictionary of volatile(making fields dynamic). Type of these fields can differ,
                    //therefore we need to have these checks or we can get a runtime error. All checks added!
                    var col = this.Columns["story_tags"] as Dictionary<string, object>;

                    if (col != null)
                    {
                        foreach (var t in col)
                        {
                            // An empty list makes First() throw, and a value of another type makes
                            // the cast give null. Either error jumps to the catch below, which
                            // skips all remaining tags while keeping the replacements already
                            // made.
                            var first = (t.Value as List<Dictionary<string, object>>).First();

                            if (first.ContainsKey("id") && first.ContainsKey("name"))
                            {
                                string name = first["name"].ToString();
                                string id = first["id"].ToString();
                                string link = HTMLElements.AddLink(name, "http://www.facebook.com/" + id + "?sk=wall", null);
                                text.Replace(WebUtility.HtmlEncode(name), link);
                            }
                        }    
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Builds the same permalink as FacebookLink but without the link-column fallback, so it
        /// returns empty for any ID that does not have exactly two parts.
        /// </summary>
        private string GetPostLink()
        {
            string url = string.Empty;
            string[] idParts = this.ID.Split('_');
            if (idParts.Count() == 2)
            {
                url = String.Format("http://www.facebook.com/permalink.php?story_fbid={0}&id={1}", idParts[1], idParts[0]);
            }

            return url;
        }

        /// <summary>
        /// Returns an empty string, so the ad cell of the header table stays empty.
        /// </summary>
        private string GetRandomAd()
        {
            return string.Empty;
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, and encoding makes characters such as
        /// &lt; and &amp; display as text. ReplaceTags searches for names in this encoded form.
        /// </summary>
        private static string EncodeText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        /// <summary>
        /// Returns empty unless the ID has exactly two parts. Otherwise it builds a one-row table
        /// with a "Link" permalink, an optional "(Source)" link taken from the link column, and an
        /// ad cell. For Left or Center, the link cell comes first in the post's alignment and the
        /// ad cell is right-aligned. For any other alignment, the ad cell comes first,
        /// left-aligned.
        /// </summary>
        public virtual string AddHeaderLink()
        {
            StringBuilder textcontent = new StringBuilder();

            string[] idParts = this.ID.Split('_');

            if (idParts.Count()==2)
            {
                var link = String.Format("http://www.facebook.com/permalink.php?story_fbid={0}&id={1}", idParts[1], idParts[0]);

                string pubLink = string.Empty;

                if (this.Columns.ContainsKey("link"))
                {
                    pubLink = string.Format("({0})",HTMLElements.AddLink("Source", this.Columns["link"].ToString(), "ffffff"));
                }


             var ad =  GetRandomAd();

                if (this.TextAlignment == AlignmentOptions.Left || this.TextAlignment == AlignmentOptions.Center)
                {
                    // Placeholders: {0} is the post alignment, {1} the permalink, {2} the source
                    // link, {3} the ad cell's alignment and {4} the ad.
                    textcontent.AppendFormat(

                    "<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\" font size=\"20\" color=\"ffffff\" bgcolor=\"336699\">"
                    + "<tr>"
                    + "<td ALIGN={0}>{1} {2}</td>"
                    + "<td  ALIGN={3}>{4}</td>"
                    + "</tr>"
                    + "</table>"
                    + "<br>", this.TextAlignment, HTMLElements.AddLink("Link", link, "ffffff"), pubLink, AlignmentOptions.Right, ad );
                }
                else
                {
                    // The same arguments as above, but {3} and {4} come first, so the ad cell sits
                    // on the left and the link cell on the right.
                    textcontent.AppendFormat(


                    "<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\" font size=\"20\" color=\"ffffff\" bgcolor=\"336699\">"
                    + "<tr>"
                    + "<td ALIGN={3}>{4}</td>"
                    + "<td  ALIGN={0}>{1} {2}</td>"
                    + "</tr>"
                    + "</table>"
                    + "<br>", this.TextAlignment, HTMLElements.AddLink("Link", link, "ffffff"), pubLink, AlignmentOptions.Left, ad);


                }
            }
            return textcontent.ToString();
        }

        protected virtual string GenerateHTMLContent()
        {
            //When the post was not loaded directly from the API
            if (this.Belongsto.Columns == null || this.Belongsto.Columns.Count == 0)
            {
              // The refresh is requested only when the holder's Columns are null or empty; the
              // "link" lookup further down dereferences those Columns.
              this.Belongsto.UpdateStakeholderData(false, true) ;
            }

            var textcontent = new StringBuilder(string.Empty);

            textcontent.Append(this.AddHeaderLink());


            // Written whenever the sender name is non-null, even when it is empty.
            if (this.FromStakeHolderName != null)
            {

                textcontent.Append(string.Format("From/By: {0}. ",  HolderWithLink( this.fromStakeHolderName, FromStakeHolderLink)));
            }

            // The receiver line appears only when the receiver's name differs from the sender's
            // and there is a receiver link, so a post on one's own wall shows just the sender.
            if (this.ToStakeHolderName != this.FromStakeHolderName
                && !string.IsNullOrEmpty(this.ToStakeHolderLink))
            {
                textcontent.Append(string.Format("To/On Wall: {0}. ", HolderWithLink(this.ToStakeHolderName , this.ToStakeHolderLink)));
            }
            if (this.Belongsto.Columns.ContainsKey("link"))
            {
                textcontent.Append(string.Format("Belongs to: {0}.", HolderWithLink(this.Belongsto.Name, this.Belongsto.Columns["link"].ToString())));
            }

            if (this.Columns.ContainsKey("icon"))
            {
                textcontent.Append(HTMLElements.AddImage(this.Columns["icon"].ToString(), string.Empty, HTMLAlignments.GetHTMLTag(this.TextAlignment)));
            }

            // "swf" uses the video layout through AddFlashContent, and any other type value adds
            // no body. Without a type field, story or message gives the status layout, and failing
            // that a picture gives the photo layout.
            if (this.Columns.ContainsKey("type"))
            {
                if (this.Columns["type"].ToString() == "video")
                {
                    textcontent.Append(this.AddVideoContent());
                }
                else
                    if (this.Columns["type"].ToString() == "link")
                    {
                        textcontent.Append(this.AddLinkContent());
                    }
                    else
                        if (this.Columns["type"].ToString() == "photo")
                        {
                            textcontent.Append(this.AddPhotoContent());
                        }
                        else
                            if (this.Columns["type"].ToString() == "status")
                            {
                                textcontent.Append(this.AddStatusContent());
                            }
                            else
                                if (this.Columns["type"].ToString() == "swf")
                                {
                                    textcontent.Append(this.AddFlashContent());
                                }
            }
            else
            {
                if (this.Columns.ContainsKey("story") || this.Columns.ContainsKey("message"))
                {
                    textcontent.Append(this.AddStatusContent());
                }
                else
                {
                    if (this.Columns.ContainsKey("picture"))
                    {
                        textcontent.Append(this.AddPhotoContent());
                    }
                }
            }

            //Replaces all tags with links. This needs to be after makig all addXcontents as it needs to replace name which is created in draw functions.
            this.ReplaceTags(textcontent);
            // Comments are appended after ReplaceTags has run, so tag names inside comments are
            // not turned into links; false means every comment is included.
            textcontent.Append(this.GetCommentsContentHTML(false));
            // The whole result is wrapped in one paragraph aligned by the name of TextAlignment.
            return string.Format("<p align=\"{0}\">{1}</p>", this.TextAlignment, textcontent);
        }

        protected virtual string AddFlashContent()
        {
            // Flash posts reuse the video layout unchanged.
            return this.AddVideoContent();
        }

        /// <summary>
        /// The message, or else the story, goes above a shaded box. The box holds the picture
        /// linked to the link field, then the name linked to link (or to source when there is no
        /// link), then caption and description, each encoded.
        /// </summary>
        protected virtual string AddVideoContent()
        {
            var sb = new StringBuilder("<br>");

            string text = string.Empty;

            if (this.Columns.ContainsKey("message"))
            {
                text = text + EncodeText((string)this.Columns["message"]) + "<br>";
            }
            else if (this.Columns.ContainsKey("story"))
            {
                text = text + EncodeText((string)this.Columns["story"]) + "<br>";
            }


            text += string.Format("<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td width=\"100%\" bgcolor=#edeff4 ALIGN={0}>",this.TextAlignment);
            if (this.Columns.ContainsKey("picture") && this.Columns.ContainsKey("link"))
            {
                text = text + HTMLElements.AddImageWithLink(this.Columns["picture"].ToString(), this.Columns["link"].ToString(), HTMLAlignments.GetHTMLTag(this.TextAlignment));
            }

            if (this.Columns.ContainsKey("name") && this.Columns.ContainsKey("link"))
            {
                text = text + HTMLElements.AddLink(this.Columns["name"].ToString(), this.Columns["link"].ToString(), null) + "<br>";
            }
            else if (this.Columns.ContainsKey("name") && this.Columns.ContainsKey("source"))
            {
                text = text + HTMLElements.AddLink(this.Columns["name"].ToString(), this.Columns["source"].ToString(), null) + "<br>";
            }

            if (this.Columns.ContainsKey("caption"))
            {
                text = text + EncodeText(this.Columns["caption"]) + "<br>";
            }

            if (this.Columns.ContainsKey("description"))
            {
                text = text + EncodeText(this.Columns["description"]);
            }

            text += "</td></tr></table><br>";
            sb.Append(text);

            return sb.ToString();
        }

        /// <summary>
        /// Example: with name and link present, the message goes above the box and the name link
        /// goes inside it. With no name, the message moves into the box in the name's place, so it
        /// is written once either way.
        /// </summary>
        protected virtual string AddLinkContent()
        {
            StringBuilder sb = new StringBuilder("<br>");
            string text = string.Empty;
            string textMessage = string.Empty;

            if (this.Columns.ContainsKey("message"))
            {
                textMessage = EncodeText(this.Columns["message"]) + "<br>";
            }
            else if (this.Columns.ContainsKey("story"))
            {
                textMessage = EncodeText(this.Columns["story"]) + "<br>";
            }

            // The message goes above the box only when a name link is shown; otherwise it is
            // placed inside the box in place of the name link.
            if (this.Columns.ContainsKey("name") && this.Columns.ContainsKey("link"))
            {
                text = text + textMessage;
            }

            text += string.Format("<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td width=\"100%\" bgcolor=#edeff4 ALIGN={0}>",this.TextAlignment);
            if (this.Columns.ContainsKey("picture") && this.Columns.ContainsKey("link"))
            {
                text = text + HTMLElements.AddImageWithLink(this.Columns["picture"].ToString(), this.Columns["link"].ToString(), HTMLAlignments.GetHTMLTag(this.TextAlignment));
            }

            if (this.Columns.ContainsKey("name") && this.Columns.ContainsKey("link"))
            {
                text = text + HTMLElements.AddLink(this.Columns["name"].ToString(), this.Columns["link"].ToString(), null) + "<br>";
            }
            else
            {
                text = text + textMessage;
            }

            if (this.Columns.ContainsKey("caption"))
            {
                text = text + EncodeText(this.Columns["caption"]) + "<br>";
            }

            if (this.Columns.ContainsKey("description"))
            {
                text = text + EncodeText(this.Columns["description"]);
            }


            text += "</td></tr></table><br>";
            sb.Append(text);
            return sb.ToString();
        }

        /// <summary>
        /// The lead line above the box is message, else story, else caption. Inside the box the
        /// picture is linked when a link exists and shown plain otherwise, followed by the name
        /// link, caption and description. A caption chosen as the lead line therefore appears
        /// twice. Unlike the other layouts, this one adds no trailing break.
        /// </summary>
        protected virtual string AddPhotoContent()
        {

            var sb = new StringBuilder("<br>");
            string text = string.Empty;

            if (this.Columns.ContainsKey("message"))
            {
                text = text + EncodeText((string)this.Columns["message"]) + "<br>";
            }
            else if (this.Columns.ContainsKey("story"))
            {
                text = text + EncodeText((string)this.Columns["story"]) + "<br>";
            }
            else if (this.Columns.ContainsKey("caption"))
            {
                text = text + EncodeText((string)this.Columns["caption"]) + "<br>";
            }

            text +=
                string.Format("<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td width=\"100%\" bgcolor=#edeff4 ALIGN={0}>", this.TextAlignment);

            if (this.Columns.ContainsKey("picture") && this.Columns.ContainsKey("link"))
            {
                text = text + HTMLElements.AddImageWithLink(this.Columns["picture"].ToString(), this.Columns["link"].ToString(), HTMLAlignments.GetHTMLTag(this.TextAlignment));
            }
            else
            {
                if (this.Columns.ContainsKey("picture"))
                {
                    text = text + HTMLElements.AddImage(this.Columns["picture"].ToString(), "", HTMLAlignments.GetHTMLTag(this.TextAlignment));
                }
            }

            if (this.Columns.ContainsKey("name") && this.Columns.ContainsKey("link"))
            {
                text = text + HTMLElements.AddLink(this.Columns["name"].ToString(), this.Columns["link"].ToString(), null);
            }

            if (this.Columns.ContainsKey("caption"))
            {
                text = text + "<br>" + EncodeText(this.Columns["caption"]) + "<br>";
            }

            if (this.Columns.ContainsKey("description"))
            {
                text = text + "<br>" + EncodeText(this.Columns["description"]);
            }

            text += "</td></tr></table>";
            sb.Append(text);

            return sb.ToString();
        }

        /// <summary>
        /// Prefers story over message, the reverse of the order Title uses. It returns just
        /// "&lt;br&gt;" when neither field exists.
        /// </summary>
        protected virtual string AddStatusContent()
        {
            var sb = new StringBuilder("<br>");
            string text = string.Empty;

            if (this.Columns.ContainsKey("story"))
            {
                text = string.Format("<table border=\"1\" bgcolor=#edeff4 cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td ALIGN={0}>{1}<br></td></tr></table>" ,this.TextAlignment,EncodeText((string)this.Columns["story"]));
            }

            else if (this.Columns.ContainsKey("message"))
            {
                text = string.Format("<table border=\"1\" bgcolor=#edeff4 cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td ALIGN={0}>{1}<br></td></tr></table>", this.TextAlignment, EncodeText((string)this.Columns["message"]));
            }

            sb.Append(text);

            return sb.ToString();
        }

        /// <summary>
        /// Writes the raw field text, or localized DateTime strings tagged " (local Time)" when
        /// localization is on with a zone set. Each line appears only when its column exists, so a
        /// post without updated_time gets only the created line.
        /// </summary>
        protected virtual string AddTimeStamp()
        {
            var builder = new StringBuilder();

            string created = this.Created;
            string updated = this.Updated;

            string localTimeStr = string.Empty;

            if (CoreShared.ApplicationSettings.EnableLocalization
                && CoreShared.ApplicationSettings.LocalTimeZone != null)
            {
                created = this.CreatedDateLocalized.ToString();
                updated = this.UpdatedDateLocalized.ToString();
                localTimeStr = " (local Time)";
            }

            if (this.Columns.ContainsKey("created_time"))
            {   
                builder.Append(string.Format("Created at: {0}{1}. ", created, localTimeStr));
            }

            if (this.Columns.ContainsKey("updated_time"))
            {
                builder.Append(string.Format("Updated at: {0}{1}.", updated, localTimeStr));
            }

            return builder.ToString();
        }

        public override string ToString()
        {
            // Joins the title with the ID for plain-text display.
            return Title + " (id:" + this.ID;
        }

        /// <summary>
        ///     Comments has been read and should be marked as viewed.
        /// </summary>
        public void MarkCommentsAsViewed()
        {
            // Sets only Read; MarkAllCommentsAsRead also sets the notification flag.
            if (this.Comments != null)
            {
                foreach (CommentPost commentPost in this.Comments)
                {
                    commentPost.Read = true;
                }
            }
        }

        /// <summary>
        ///     Return the comments of this post.
        /// </summary>
        /// <returns></returns>
        public string GetCommentsContent(bool unreadOnly)
        {
            // Builds plain text, one line per comment, using each comment's ToString; when
            // unreadOnly is true, read comments are skipped.
            var sb = new StringBuilder();

            if (this.Comments != null)
            {
                foreach (CommentPost comment in this.Comments)
                {
                    if (unreadOnly && comment.Read)
                        continue;
                    sb.Append(comment + "\n");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Copies the comments into a list once, so the unread filter and the Any check below work
        /// on the same snapshot.
        /// </summary>
        public string GetCommentsContentHTML(bool unreadOnly)
        {
            //Get base list of comments.
            var comments = this.Comments.ToList();

            //Only add comments with Unread state.
            if (unreadOnly)
            {
                comments = comments.Where(itm => !itm.Read).ToList();
            }

            //Prepare the html content.
            var htmlcont = new StringBuilder();

            //No comments
            if (!comments.Any())
            {
            }
            else
            {
                htmlcont.Append("<br> Comments:<br>");
                foreach (CommentPost comment in comments)
                {
                    // Each comment's alignment is overwritten with the post's before rendering,
                    // which changes the stored comment objects.
                    comment.TextAlignment = this.TextAlignment;
                    htmlcont.Append(comment.ToStringHTML());
                }

                //If last readtime is set, add it.
                if (CommentsReadDate.HasValue)
                {
                    // The last read time is appended only when at least one comment was rendered.
                    htmlcont.Append("Last comments read at: " + CommentsReadDate.Value);
                }
            }

            return htmlcont.ToString();
        }

        public bool IsCommentContains(string text)
        {
            // Matches against each comment's ToString text, ignoring case.
            return this.Comments != null
                   && this.Comments.Any(comment => comment.ToString().Contains(text, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string text)
        {
            // True if the text appears, ignoring case, in the title, in any comment, or in the
            // name of the holder the post belongs to.
            return this.Title.Contains(text, StringComparison.OrdinalIgnoreCase)
                   || (this.Comments != null && this.IsCommentContains(text))
                   || this.Belongsto.Name.Contains(text, StringComparison.OrdinalIgnoreCase);
        }

        protected static string HolderWithLink(string holderName, string holderLink)
        {
            return HTMLElements.AddLink(holderName, holderLink, null);
        }

        public void SetMonitorStatus(bool setToMonitor, int monitorDays)
        {
            // Applies a change only when the flag actually flips. For example, calling (true, 7)
            // on a post already monitored leaves MonitoredDays as it was.
            if (this.DoMonitor != setToMonitor)
            {
                this.DoMonitor = setToMonitor;
                this.MonitoredDays = monitorDays;
            }
        }

        /// <summary>
        ///     Mark all comments in this post as read.
        /// </summary>
        public void MarkAllCommentsAsRead()
        {
            // The filter is lazy, but setting Read inside the loop does not change the list being
            // walked, so every comment that was unread at the start gets marked.
            var unreadComments = this.Comments.Where(comment => !comment.Read);

            foreach (CommentPost commentPost in unreadComments)
            {
                commentPost.Read = true;
                // Also marks each comment as shown in a system notification, which lowers
                // NotDisplayedInNotifcationToastCount.
                commentPost.DisplayedInSystemNotification = true;
            }
        }

        #endregion
    }
}
