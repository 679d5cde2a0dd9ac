/*
 * Holds a list of posts with derived read, unread and visible counts, and a LastUpdate stamp that
 * starts at 1 January 1900. Adds and deletes lock on the container itself, while the properties
 * and Contains read without the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aggregator.Core;

namespace FBReader.Core {
  [Serializable]
  public class PostContainer {
    #region Properties

    protected List<IPost> Posts { get; set; }
    public List<IPost> TotalPosts { get { return Posts; } }

    public IEnumerable<IPost> UnreadPosts {
      get { return Posts.Where(itm => itm.Read == false); }
    }

    public IEnumerable<IPost> ReadPosts {
      get { return Posts.Where(itm => itm.Read); }
    }

    public int UnreadPostsCount {
      // The counts skip hidden posts but UnreadPosts and ReadPosts do not, so a hidden unread post
      // appears in UnreadPosts yet not in UnreadPostsCount.
      get { return Posts == null ? 0 : Posts.Count(post => !post.Read && !post.IsHidden); }
    }

    public int ReadPostsCount {
      get { return Posts == null ? 0 : Posts.Count(post => post.Read && !post.IsHidden); }
    }

    public int TotalPostsCount {
      get { return Posts == null ? 0 : Posts.Count(post => !post.IsHidden); }
    }

    public DateTime LastUpdate { get; set; }

    #endregion

    #region Constructors & Destructor

    public PostContainer() {
      Posts = new List<IPost>();
      LastUpdate = new DateTime(1900, 1, 1);
    }

    #endregion

    #region Functions

    public bool AddPost(IPost post) {
      // Locking on this serializes adds and deletes. Readers do not take the lock.
      lock(this) {
        if(Posts == null) Posts = new List<IPost>();
        Posts.Add(post);
        return true;
      }
    }

    public bool AddPost(IPost post, IEqualityComparer<IPost> postcomparer) {
      lock(this) {
        // Returns false when the comparer finds an equal post already present; the inner AddPost
        // takes the same lock again, which a C# lock allows on the same thread.
        return Posts == null ? AddPost(post) : Posts.Contains(post, postcomparer) ? false : AddPost(post);
      }
    }

    public bool Contains(IPost post) {
      return Posts != null && Posts.Contains(post);
    }

    public bool Contains(IPost post, IEqualityComparer<IPost> comparer) {
      return Posts != null && Posts.Contains(post, comparer);
    }

    public void DeletePost(IPost post) {
      lock(this) {
        // Removal matches the post by its default Equals, not by any comparer used when adding.
        if(Posts != null && Posts.Contains(post)) Posts.Remove(post);
      }
    }

    #endregion
  }
}
