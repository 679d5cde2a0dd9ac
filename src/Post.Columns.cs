using System;
using System.Collections.Generic;
using Facebook;
using FBReader.Util;

namespace FBReader.Core
{
    [Serializable]
    public partial class Post
    {
        public string ID { get; protected set; }
        public string Creator
        {
            get
            {
                // Creator reads Belongsto, which the constructor sets to the receiving holder. It
                // is the wall owner's name, not the sender's, and empty when there is none.
                return Belongsto != null ? Belongsto.Name : string.Empty;
            }
        }
        /// <summary>
        /// Retrieves the Created time or an empty string
        /// </summary>
        public string Created
        {
            get
            {
                // The stored value's ToString is returned as is. No date parsing or formatting
                // happens here.
                return Columns.ContainsKey("created_time") ? Columns["created_time"].ToString() : string.Empty;
            }
        }
        /// <summary>
        /// Retrieves the Update Time or an empty string
        /// </summary>
        public string Updated
        {
            get
            {
                return Columns.ContainsKey("updated_time") ? Columns["updated_time"].ToString() : string.Empty;
            }
        }
        /// <summary>
        /// Retrieves the Message or Subject of the post
        /// </summary>
        public string Title
        {
            get
            {
                // The order is message, then story, then caption. AddStatusContent checks story
                // first, so the rendered body can differ from the title.
                if (Columns.ContainsKey("message"))
                    return Columns["message"].ToString();
                else if (Columns.ContainsKey("story"))
                    return Columns["story"].ToString();
                else if (Columns.ContainsKey("caption"))
                    return Columns["caption"].ToString();
                else
                    return string.Empty;
            }
        }
        /// <summary>
        /// Retrieves the FaceBook-Type of the post
        /// </summary>
        public string FaceBookType
        {
            get
            {
                if (Columns.ContainsKey("type"))
                    return Columns["type"].ToString();
                else
                    return string.Empty;
            }
        }
        /// <summary>
        /// Contains all retrieved columns of the post.
        /// </summary>
        public Dictionary<string, object> Columns { get; protected set; }
        public StakeHolder Belongsto { get; protected set; }
        public string HTMLContent
        {
            get
            {
                return GenerateHTMLConent();
            }
        }
    }
}
