/*
 * Sorts a holder's posts into six PostContainer lists, one per PostType, and builds merged views
 * over them. Every add and delete finds its list through GetContainer and sets PostsChanged. The
 * merged views are built as new lists on each read, so each read costs a pass over the lists, and
 * editing a view never reaches the container. ResetLists replaces all six lists, and that is how
 * the constructor creates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace FBReader.Core
{
    /// <summary>
    /// Class for serializing the news feed.
    /// </summary>
    [Serializable]
    public class FBPostsContainer
    {
        public PostContainer NewsFeeds { get; protected set; }
        public PostContainer WallFeeds { get; protected set; }
        public PostContainer Photos { get; protected set; }
        public PostContainer Likes { get; protected set; }
        public PostContainer Statuses { get; protected set; }
        public PostContainer Notes { get; protected set; }

        [NonSerialized]
        private bool postsChanged;

        /// <summary>
        /// Set by each add that takes, each delete and ResetLists; cleared once the posts are saved.
        /// State of this run, not of the file, so a container read from disk starts unchanged.
        /// </summary>
        public bool PostsChanged { get { return postsChanged; } set { postsChanged = value; } }

        /// <summary>
        /// Wall posts first; news posts equal to one of them under PostIDContentComparer are dropped.
        /// </summary>
        public List<IPost> NewsAndWallFeeds
        {
            get { return new List<IPost>(WallFeeds.TotalPosts.Union(NewsFeeds.TotalPosts, new PostIDContentComparer())); }
        }

        public IEnumerable<IPost> AllPosts
        {
            get
            {
                // Union drops repeats by the posts' default equality, not by ID, so the same post
                // kept in two lists shows once only when both hold an equal object.
                return new List<IPost>(NewsAndWallFeeds.Union(Statuses.TotalPosts).Union(Likes.TotalPosts)
                    .Union(Photos.TotalPosts).Union(Notes.TotalPosts));
            }
        }

        public int TotalAllPostsCount
        {
            // Each read rebuilds AllPosts, which walks all six lists.
            get { return AllPosts.Count(post => !post.IsHidden); }
        }

        public int UnreadNewsAndWallFeedsPostsCount
        {
            get { return NewsAndWallFeeds.Count(post => !post.Read && !post.IsHidden); }
        }

        public FBPostsContainer()
        {
            // ResetLists sets PostsChanged, so it is cleared here and a new empty container counts
            // as unchanged.
            ResetLists();
            PostsChanged = false;
        }

        private PostContainer GetContainer(PostType type)
        {
            switch (type)
            {
                case PostType.NewsFeed:
                    return NewsFeeds;
                case PostType.WallFeed:
                    return WallFeeds;
                case PostType.Photo:
                    return Photos;
                case PostType.Like:
                    return Likes;
                case PostType.Status:
                    return Statuses;
                case PostType.Note:
                    return Notes;
                default:
                    // Any other PostType value throws here, so adding or deleting it fails before
                    // PostsChanged is touched.
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        public void AddPost(IPost post, PostType type)
        {
            GetContainer(type).AddPost(post);
            // Set even when PostContainer stores nothing; the comparer overload below sets it only
            // when the add reports true.
            PostsChanged = true;
        }

        public void AddPost(IPost post, PostType type, IEqualityComparer<IPost> postcomparer)
        {
            if (GetContainer(type).AddPost(post, postcomparer))
                PostsChanged = true;
        }

        public void DeletePost(IPost post, PostType type)
        {
            GetContainer(type).DeletePost(post);
            // Set whether or not the post was found in its list.
            PostsChanged = true;
        }

        public void ResetLists()
        {
            NewsFeeds = new PostContainer();
            WallFeeds = new PostContainer();
            Photos = new PostContainer();
            Likes = new PostContainer();
            Statuses = new PostContainer();
            Notes = new PostContainer();
            PostsChanged = true;
        }

        /// <summary>
        /// Adds each post of other that this container lacks under PostIDContentComparer.
        /// </summary>
        public void AddNewPosts(FBPostsContainer other)
        {
            var comparer = new PostIDContentComparer();
            var current = AllPosts;
            // current is a snapshot taken before the loop, so posts added here are not compared
            // with one another, and two matching posts of other are both added. Each post goes to
            // the list named by its own PostType.
            foreach (var post in other.AllPosts.Where(post => !current.Contains(post, comparer)))
                AddPost(post, post.PostType);
        }
    }
}
