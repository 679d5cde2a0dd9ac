/*
 * Supplies the labels shown in the GUI for post types; the static constructor builds the list
 * once, before first use of the class. GetNiceNameOfPostType looks up a PostType in that list and
 * returns its label.
 */
using System.Collections.Generic;
using System.Linq;

namespace FBReader.Core
{
    public static class PostTypeEnumsDisplayForGUI
    {
        public static List<PostDisplayItem<PostType>> PostTypes { get; private set; }

        static PostTypeEnumsDisplayForGUI()
        {
            // Covers seven PostType values; Comment, MailPost, CommentedOn, TaggedIn and
            // NewFriends have no entry.
            PostTypes = new List<PostDisplayItem<PostType>>  {
                new PostDisplayItem<PostType>(PostType.All, "All Posts"), 
                new PostDisplayItem<PostType>(PostType.Like, "Likes"), 
                new PostDisplayItem<PostType>(PostType.NewsFeed, "News Feed"),    
                new PostDisplayItem<PostType>(PostType.Photo, "Photos"),     
                new PostDisplayItem<PostType>(PostType.Status, "Statuses"), 
                new PostDisplayItem<PostType>(PostType.WallFeed, "Wall Feed"),  
                new PostDisplayItem<PostType>(PostType.Note, "Note")
            };
        }

        public static string GetNiceNameOfPostType(PostType t)
        {
            // Looks up by enum value, e.g. PostType.Photo returns "Photos"; values must stay
            // unique in the list for SingleOrDefault.
            PostDisplayItem<PostType> item = PostTypes.Where(itm => itm.Value == t).SingleOrDefault();
            return item.Description;
        }

        public sealed class PostDisplayItem<T>
        {
            public string Description { get; private set; }

            public T Value { get; private set; }

            #region Constructor

            internal PostDisplayItem(T postValue, string description)
            {
                Value = postValue;
                Description = description;
            }

            #endregion
        }
    }
}
