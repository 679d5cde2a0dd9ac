/*
 * Builds a post from a dictionary of fields such as the Facebook library returns and renders it as
 * an HTML fragment. The constructor copies every field into Columns, turning nested JsonObject and
 * JsonArray values into plain dictionaries and lists through Utils.BuildObject, and records the
 * sending and receiving StakeHolder. GenerateHTMLConent writes a header of sender and wall links,
 * then picks one content builder by the "type" column. Each builder reads Columns, HTML-encodes
 * text through EncodedColumn and ends with AddTimeStamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using FBReader.Util;
using Facebook;

namespace FBReader.Core
{
    public partial class Post
    {
        #region Fields
        #endregion

        #region Properties
        /// <summary>
        /// A flag to indicate if the message has been read
        /// </summary>
        public bool Read { get; set; }
        /// <summary>
        /// A flag indicating if it should be flagged
        /// </summary>
        public bool FollowUp { get; set; }
        /// <summary>
        /// The Date when the post was added to the database
        /// </summary>
        public DateTime AddedDate { get; set; }
        /// <summary>
        /// The StakeHolder that got the message
        /// </summary>
        public StakeHolder ToStakeHolder { get; set; }
        /// <summary>
        /// The StakeHolder that sent the message
        /// </summary>
        public StakeHolder FromStakeHolder { get; set; }
        /// <summary>
        /// If necessary to print Wall. Before print to whos wall.
        /// </summary>
        public string ToStakeHolderName
        {
            get
            {
                // The name is computed on every read, so later changes to either StakeHolder show
                // up here.
                return CustomToStakeHolderName();
            }
        }
        /// <summary>
        /// If necessary to print from whos wall who is it from.
        /// </summary>
        public string FromStakeHolderName
        {
            get
            {
                return CustomFromStakeHolderName();
            }
        }
        #endregion

        #region Constructor
        public Post(Dictionary<string, object> postDicItems, StakeHolder fromholder, StakeHolder toholder)
        {
            this.Read = false;
            // Local time at construction, not the post's own created_time column.
            this.AddedDate = DateTime.Now;
            Columns = new Dictionary<string, object>();
            // If "id" holds something other than a string, the as-cast leaves ID null instead of
            // throwing.
            if (postDicItems.ContainsKey("id"))
                this.ID = postDicItems["id"] as string;
            foreach (var item in postDicItems)
            {
                var valueobject = item.Value;
                object valueobj = valueobject;
                // Nested JSON is converted so Columns holds only dictionaries, lists and scalars.
                // For an array, Cast<JsonObject> throws InvalidCastException if any element is not
                // a JsonObject, so arrays of plain values fail the whole constructor.
                if (item.Value is JsonArray)
                {
                    JsonArray arrayobject = valueobject as JsonArray;
                    List<Dictionary<string, object>> tempobject = (from t in arrayobject.Cast<JsonObject>()
                                                                   select (Dictionary<string, object>)Utils.BuildObject(t)).ToList();
                    valueobj = tempobject;
                }
                else if (item.Value is JsonObject)
                {
                    Dictionary<string, object> tempobject = Utils.BuildObject(valueobject as JsonObject);
                    valueobj = tempobject;  
                }
                // Keys come from a source dictionary, so they are unique and Add cannot hit a
                // duplicate.
                this.Columns.Add(item.Key, valueobj);
            }
            FromStakeHolder = fromholder;
            ToStakeHolder = toholder;
            // Belongsto always equals the recipient; Creator and the "To/On Wall" header read
            // their name from it.
            Belongsto = toholder;
        }
        #endregion

        #region Private Methods
        private string CustomToStakeHolderName()
        {
            // When sender and recipient compare equal with ==, the recipient name is suppressed so
            // it is not shown twice; a null recipient also gives an empty string.
            if (FromStakeHolder == ToStakeHolder)
                return string.Empty;
            else
                return ToStakeHolder != null ? ToStakeHolder.Name : string.Empty;
        }
        private string CustomFromStakeHolderName()
        {
            return FromStakeHolder != null ? FromStakeHolder.Name : string.Empty;
        }
        private string GenerateHTMLConent()
        {
            StringBuilder tempcontent = new StringBuilder();
            if (FromStakeHolder != null)
                tempcontent.Append("From/By: " + HTMLElements.AddLink(FromStakeHolder.Name, FromStakeHolder.Columns["link"].ToString()));
            tempcontent.Append("To/On Wall: " + HTMLElements.AddLink(Belongsto.Name, Belongsto.Columns["link"].ToString()));
            // The icon is placed before the body, left-aligned, with an empty second argument.
            if (Columns.ContainsKey("icon"))
                tempcontent.Append(HTMLElements.AddImage(Columns["icon"].ToString(), string.Empty, HTMLAlignments.GetHTMLTag(AlignmentOptions.Left)));
            if (Columns.ContainsKey("type"))
            {
                // A "type" outside video, link, photo, status and swf adds no body and no
                // timestamp, so the result is only the header and any icon.
                if (Columns["type"].ToString() == "video")
                    tempcontent.Append(AddVideoContent());
                else if (Columns["type"].ToString() == "link")
                    tempcontent.Append(AddLinkContent());
                else if (Columns["type"].ToString() == "photo")
                    tempcontent.Append(AddPhotoContent());
                else if (Columns["type"].ToString() == "status")
                {
                    tempcontent.Append(AddStatusContent());
                }
                else if (Columns["type"].ToString() == "swf")
                    tempcontent.Append(AddFlashContent());
            }
            else
            {
                // Without a "type", text wins over picture: a post with both a message and a
                // picture renders as a status, not a photo.
                if (Columns.ContainsKey("story") || Columns.ContainsKey("message"))
                    tempcontent.Append(AddStatusContent());
                else if (Columns.ContainsKey("picture"))
                    tempcontent.Append(AddPhotoContent());
            }
            return tempcontent.ToString();
        }
        #region Facebook Type Content

        /// <summary>
        /// Flash posts share the video layout exactly.
        /// </summary>
        private string AddFlashContent()
        {
            // Have no post with flash content, so gonna treat it like a video
            return AddVideoContent();
        }
        private string AddVideoContent()
        {
            StringBuilder tempcontent = new StringBuilder("<br>");
            var templink = string.Empty;
            // Only one of message or story is shown, message first, each encoded and followed by a
            // line break.
            if (Columns.ContainsKey("message"))
                templink += EncodedColumn("message") + "<br>";
            else if (Columns.ContainsKey("story"))
                templink += EncodedColumn("story") + "<br>";
            templink += "<table border=\"1\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td width=\"20%\">";
            // The image cell stays empty unless both picture and link exist.
            if (Columns.ContainsKey("picture") && Columns.ContainsKey("link"))
                templink += HTMLElements.AddImageWithLink(Columns["picture"].ToString(), Columns["link"].ToString(), HTMLAlignments.GetHTMLTag(AlignmentOptions.Left));
            templink += "</td><td>";
            // The name links to "link" when present, otherwise to "source"; with neither, no name
            // is written.
            if (Columns.ContainsKey("name") && Columns.ContainsKey("link"))
                templink += HTMLElements.AddLink(Columns["name"].ToString(), Columns["link"].ToString()) + "<br>";
            else if (Columns.ContainsKey("name") && Columns.ContainsKey("source"))
                templink += HTMLElements.AddLink(Columns["name"].ToString(), Columns["source"].ToString()) + "<br>";
            if (Columns.ContainsKey("caption"))
                templink += EncodedColumn("caption") + "<br>";
            if (Columns.ContainsKey("description"))
                templink += EncodedColumn("description");
            // The timestamp follows the table as raw, unencoded text.
            templink += "</td></tr></table><br>" +
            AddTimeStamp();
            tempcontent.Append(templink);
            return tempcontent.ToString();
        }
        private string AddLinkContent()
        {
            StringBuilder tempcontent = new StringBuilder("<br>");
            var templink = string.Empty;
            var temparea = string.Empty;
            // The message or story is only held in temparea here; where it appears depends on the
            // name/link test below.
            if (Columns.ContainsKey("message"))
                temparea = EncodedColumn("message") + "<br>";
            else if (Columns.ContainsKey("story"))
                temparea = EncodedColumn("story") + "<br>";
            if (Columns.ContainsKey("name") && Columns.ContainsKey("link"))
                templink += temparea;
            templink += "<table border=\"1\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td width=\"20%\">";
            if (Columns.ContainsKey("picture") && Columns.ContainsKey("link"))
                templink += HTMLElements.AddImageWithLink(Columns["picture"].ToString(), Columns["link"].ToString(), HTMLAlignments.GetHTMLTag(AlignmentOptions.Left));
            templink += "</td><td>";
            if (Columns.ContainsKey("name") && Columns.ContainsKey("link"))
                templink += HTMLElements.AddLink(Columns["name"].ToString(), Columns["link"].ToString()) + "<br>";
            else
            {
                templink += temparea;
            }
            if (Columns.ContainsKey("caption"))
                templink += EncodedColumn("caption") + "<br>";
            if (Columns.ContainsKey("description"))
                templink += EncodedColumn("description");
            templink += "</td></tr></table><br>" +
            AddTimeStamp();
            tempcontent.Append(templink);
            return tempcontent.ToString();
        }
        private string AddPhotoContent()
        {
            StringBuilder tempcontent = new StringBuilder("<br>");
            var templink = string.Empty;
            // Photos also fall back to caption when there is no message or story. Caption is then
            // printed a second time inside the cell.
            if (Columns.ContainsKey("message"))
                templink += EncodedColumn("message") + "<br>";
            else if (Columns.ContainsKey("story"))
                templink += EncodedColumn("story") + "<br>";
            else if (Columns.ContainsKey("caption"))
                templink += EncodedColumn("caption") + "<br>";
            templink += "<table border=\"1\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\"><tr><td width=\"20%\">";
            // The picture links to "link" when it exists and is plain otherwise. The separator to
            // the second cell is appended only with a picture, so without one the name, caption
            // and description land in the 20% cell.
            if (Columns.ContainsKey("picture"))
                templink += (Columns.ContainsKey("link") ? HTMLElements.AddImageWithLink(Columns["picture"].ToString(), Columns["link"].ToString(), HTMLAlignments.GetHTMLTag(AlignmentOptions.Left)) : HTMLElements.AddImage(Columns["picture"].ToString(), "", HTMLAlignments.GetHTMLTag(AlignmentOptions.Left))) +
                "</td><td>";
            if (Columns.ContainsKey("name") && Columns.ContainsKey("link"))
                templink += HTMLElements.AddLink(Columns["name"].ToString(), Columns["link"].ToString());
            // Caption and description are each preceded by a line break here, unlike the video and
            // link layouts.
            if (Columns.ContainsKey("caption"))
                templink += "<br>" + EncodedColumn("caption") + "<br>";
            if (Columns.ContainsKey("description"))
                templink += "<br>" + EncodedColumn("description");
            templink += "</td></tr></table><br>";
            templink += AddTimeStamp();
            tempcontent.Append(templink);
            return tempcontent.ToString();
        }
        private string AddStatusContent()
        {
            StringBuilder tempcontent = new StringBuilder("<br>");
            var templink = string.Empty;
            // Story is preferred over message, the reverse of the Title property's order. With
            // neither, only the timestamp follows the leading break.
            if (Columns.ContainsKey("story"))
                templink += "<table border=\"1\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\">" +
                        "<tr><td>" + EncodedColumn("story") + "<br></td></tr></table><br>";
            else if (Columns.ContainsKey("message"))
                templink += "<table border=\"1\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\">" +
                        "<tr><td>" + EncodedColumn("message") + "<br></td></tr></table><br>";
            templink += AddTimeStamp();
            tempcontent.Append(templink);
            return tempcontent.ToString();
        }
        #endregion
        private string EncodedColumn(string key)
        {
            // Callers check ContainsKey first, because the indexer throws for a missing key.
            // Convert.ToString turns a null value into an empty string, and HtmlEncode escapes
            // markup so column text cannot inject tags.
            return WebUtility.HtmlEncode(Convert.ToString(Columns[key]));
        }
        private string AddTimeStamp()
        {
            // created_time is preferred over updated_time. The value is returned as stored,
            // without encoding or date formatting.
            if (Columns.ContainsKey("created_time"))
                return Columns["created_time"].ToString();
            else if (Columns.ContainsKey("updated_time"))
                return Columns["updated_time"].ToString();
            else
                return string.Empty;
        }
        #endregion
    }
}
