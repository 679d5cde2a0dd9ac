using System;
using System.Collections.Generic;
using System.Linq;
using Aggregator.Core;

namespace FBReader.Core {
  /// <summary>
  /// PostFilter is a filterClass for the searched for posts in the
  /// stakeholders of the user
  /// </summary>
  [Serializable]
  public class PostFilter : AbstractFilter<IPost> {
    /// <summary>
    /// Specify if you want to search in disabled stakeholders or not
    /// </summary>
    public bool InDisabledStakehoders { get; set; }

    /// <summary>
    /// Specify the type of post that you want
    /// </summary>
    public PostType PostType { get; set; }

    #region Constructors & Destructors

    /// <summary>
    /// Constructor for the PostFilter class, by default it returns all posts
    /// </summary>
    public PostFilter(DatabaseContainer fbContainer, string filtertext) {
      if(fbContainer == null) throw new ArgumentNullException("fbContainer");
      if(filtertext == null) throw new ArgumentNullException("filtertext");
      FacebookContainer = fbContainer;
      FilterText = filtertext;
      // With PostType.All, this constructor behaves like the other one passed PostType.All.
      PostType = PostType.All;
      UpdateDisplayText();
    }

    /// <summary>
    /// Constructor for the PostFilter class, selects posts based on the posttype specified
    /// </summary>
    public PostFilter(DatabaseContainer fbContainer, string filtertext, PostType posttype) {
      if(fbContainer == null) throw new ArgumentNullException("fbContainer");
      if(filtertext == null) throw new ArgumentNullException("filtertext");
      FacebookContainer = fbContainer;
      FilterText = filtertext;
      PostType = posttype;
      UpdateDisplayText();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The label is the filter text plus the unread count when above zero. For example, "photos"
    /// with 5 unread, non-hidden posts becomes "photos (5)".
    /// </summary>
    public sealed override void UpdateDisplayText() {
      var datas = GetPosts(false);
      DisplayText = FilterText;

      // Hidden posts are not counted, although GetPosts still returns them.
      UnreadItems = datas.Count(itm => !itm.Read && !itm.IsHidden);
      if(UnreadItems > 0) DisplayText += String.Format(" ({0})", UnreadItems);
    }

    /// <summary>
    /// GetPosts searches through all the stakeholders and in all stakeholders for the search word
    /// </summary>
    public override IEnumerable<IPost> GetPosts(bool unreadonly) {
      // The Disabled flag of each holder must equal InDisabledStakehoders. The default false
      // searches only enabled holders.
      IEnumerable<FacebookStakeholder> holders =
        FacebookContainer.GetAllHolders().Where(holder => holder.Disabled == InDisabledStakehoders);
      // PostType narrows the search. It is set by the constructors before the first
      // UpdateDisplayText.
      IEnumerable<IPost> allposts = Search.PostsSearch.SearchInStakeholders(holders, FilterText, PostType);
      if(unreadonly) allposts = allposts.Where(itm => itm.Read == false);

      // Newest first. The ordering is deferred, so each enumeration searches again.
      return allposts.OrderByDescending(p => p.CreatedOrUpdatedDate);
    }

    /// <summary>
    /// This searches exactly the holders given and skips the Disabled check done in GetPosts.
    /// </summary>
    public override IEnumerable<IPost> GetPostsFromStakeholders(List<FacebookStakeholder> holders, bool unreadonly) {
      IEnumerable<IPost> allposts = Search.PostsSearch.SearchInStakeholders(holders, FilterText, PostType);
      if(unreadonly) allposts = allposts.Where(itm => itm.Read == false);

      return allposts.OrderByDescending(p => p.CreatedOrUpdatedDate);
    }

    public override string ToString() {
      return DisplayText;
    }

    #endregion
  }
}
