/*
 * Represents a comment on a post and formats it as plain text or as a small HTML table. The
 * comment's data is read from the inherited Columns dictionary: "message" supplies the title,
 * "likes" the like count and "created_time" the timestamp. The constructor passes PostType.Comment
 * to the base class and starts the comment as unread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FBReader.Util;
using System.Net;
using System.Text;

namespace FBReader.Core
{

    [Serializable()]
    public class CommentPost : AbstractPost
    {
        public override string Title
        {
            get { return CustomTitle(); }
        }

        /// <summary>
        /// A missing "likes" column gives 0. When the column is present, its value must be a boxed
        /// long, or the unboxing cast throws InvalidCastException.
        /// </summary>
        public long Likes
        {
            get
            {
                return this.Columns.ContainsKey("likes") ? (long)this.Columns["likes"] : 0;
            }

        }

        public CommentPost
        (
            Dictionary<string, object> postDicItems,
            FacebookStakeholder fromholder,
            FacebookStakeholder toholder,
            FacebookStakeholder belongsto,
            bool addtoList,
            IEqualityComparer<IPost> postcomparer,
            int monitoredDays)
            : base(postDicItems, fromholder, toholder, belongsto, addtoList, postcomparer, PostType.Comment, monitoredDays)
        {
            
            monitoredDays = 0;
            this.Read = false;
        }


        /// <summary>
        /// Copies the "message" column into the title, or returns an empty string when the column
        /// is absent.
        /// </summary>
        private string CustomTitle()
        {
            StringBuilder title = new StringBuilder();

            if (this.Columns.ContainsKey("message"))
                title.Append(this.Columns["message"]);

            return title.ToString();
        }

        public override string ToString()
        {
            string holder = AbstractPost.HolderWithLink(this.FromStakeHolderName, this.FromStakeHolderLink);

            // The holder text comes from HolderWithLink, and the like count is appended in
            // brackets.
            return string.Format("{0}:{1} ({2} likes)", holder, this.Title, this.Likes);
        }

        public virtual string ToStringHTML()
        {
            string holder = AbstractPost.HolderWithLink(this.FromStakeHolderName, this.FromStakeHolderLink);

            string createdTime = this.Columns.ContainsKey("created_time") ? this.Columns["created_time"].ToString() : string.Empty;

            // A missing "created_time" column reaches ParseDate as an empty string.
            DateTime postCreateTime = Utils.ParseDate(createdTime);
            // The zone offset is added only when settings exist, localization is enabled and a
            // zone is set. For example, 10:00 with a +02:00 offset becomes 12:00.
            if (CoreShared.ApplicationSettings != null && CoreShared.ApplicationSettings.EnableLocalization && CoreShared.ApplicationSettings.LocalTimeZone != null)
            {
                TimeSpan utcOffset = CoreShared.ApplicationSettings.LocalTimeZone.GetUtcOffset(postCreateTime);
                postCreateTime = postCreateTime.Add(utcOffset);
            }

            // Only the title is HTML-encoded here. TextAlignment fills both {0} slots, so the two
            // cells share one alignment.
            return string.Format("<TABLE border=0 bgcolor=#edeff4 color=#ffffff width=100%>" +
                                            "<td ALIGN={0}>" + "{1}:{2} ({3} likes) - at {4}" + "</td>" +
                                            "</tr>" +
                                            "<tr><td width=\"1\" bgcolor=#fffff ALIGN={0}>" + "</tr></td>" +
                                            "</table>", TextAlignment, holder, WebUtility.HtmlEncode(Title), Likes, postCreateTime.ToString());
        }
    }
}
