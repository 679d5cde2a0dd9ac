/*
 * Presents a note as a post whose title is its subject and whose HTML starts with a permalink
 * banner, followed by the content from AbstractPost. Construction passes straight to the base
 * class with PostType.Note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FBReader.Core.Interfaces;
using FBReader.Util;
using Facebook;

namespace FBReader.Core
{
    [Serializable]
    public class NotePost : AbstractPost
    {
        public override string Title { get { return CustomTitle(); } }

        public NotePost( Dictionary<string, object> postDicItems, FacebookStakeholder fromholder, FacebookStakeholder toholder, FacebookStakeholder belongsto, bool addtoList, IEqualityComparer<IPost> postcomparer, int monitoredDays = 1 )
        : base( postDicItems, fromholder, toholder, belongsto, addtoList, postcomparer, PostType.Note, monitoredDays )
        {
        }

        private string CustomTitle()
        {
            StringBuilder title = new StringBuilder();

            // The title is empty when the note data has no subject column.
            if( Columns.ContainsKey( "subject" ) )
                title.Append( Columns["subject"] );

            return title.ToString();
        }

        protected override string GenerateHTMLContent()
        {
            StringBuilder content = new StringBuilder();

            string[] fbidItems = ID.Split( '_' );
            // Only an ID with exactly two underscore-separated parts gets a link: "123_456" yields
            // story_fbid=456&id=123. Any other shape skips the banner.
            if( fbidItems.Count() == 2 )
            {
                string link = string.Format( "http://www.facebook.com/permalink.php?story_fbid={0}&id={1}", fbidItems[1], fbidItems[0] );
                content.Append( "<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\" " +
                    "font size=\"15\" color=\"ffffff\" bgcolor=\"336699\">"
                    + "<tr><td>" + HTMLElements.AddLink( "Link", link, "ffffff" ) + "</td></tr>"
                    + "</table><br>" );
            }

            // The banner, when present, always comes before the base content.
            content.Append(base.GenerateHTMLContent());

            return content.ToString();
        }
    }
}
