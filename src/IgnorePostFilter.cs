using System;
using System.Collections.Generic;
using System.Linq;
using Aggregator.Core;

namespace FBReader.Core {
  /// <summary>
  /// IgnorePostFilter is a filterclass for searching posts in your stakeholders
  /// </summary>
  [Serializable]
  public class IgnorePostFilter : AbstractFilter<IPost> {
    /// <summary>
    /// Specify if you want to search in disabled stakeholders or not
    /// </summary>
    public bool InDisabledStakehoders { get; set; }

    /// <summary>
    /// Specify the type of post that you want
    /// </summary>
    public PostType PostType { get; set; }

    #region Costructors & Destructors

    /// <summary>
    /// Both arguments are checked before anything is stored, because UpdateDisplayText at the end
    /// of the constructor runs a search over the container and the filter text.
    /// </summary>
    public IgnorePostFilter(DatabaseContainer fbContainer, string filtertext) {
      if(fbContainer == null) throw new ArgumentNullException("fbContainer");
      if(filtertext == null) throw new ArgumentNullException("filtertext");
      FacebookContainer = fbContainer;
      FilterText = filtertext;
      ActiveFilter = true;
      UpdateDisplayText();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The display text is the filter text, with the unread count in brackets when it is above
    /// zero. For example, "news" with 3 unread becomes "news (3)", and with 0 unread it stays
    /// "news".
    /// </summary>
    public sealed override void UpdateDisplayText() {
      var posts = GetPosts(false);
      DisplayText = FilterText;

      // Hidden posts are left out of the count, but GetPosts still returns them. The shown count
      // can therefore be lower than the number of unread posts listed.
      UnreadItems = posts.Count(itm => !itm.Read && !itm.IsHidden);
      if(UnreadItems > 0) DisplayText += String.Format(" ({0})", UnreadItems);
    }

    /// <summary>
    /// GetPosts searches through all the stakeholders and in all stakeholders for the search word
    /// </summary>
    public override IEnumerable<IPost> GetPosts(bool unreadonly) {
      // Only holders whose Disabled flag matches InDisabledStakehoders are searched. As a result,
      // enabled and disabled holders are never mixed in one result.
      IEnumerable<FacebookStakeholder> holders =
        FacebookContainer.GetAllHolders().Where(holder => holder.Disabled == InDisabledStakehoders);
      IEnumerable<IPost> allposts = Search.PostsSearch.SearchInStakeholders(holders, FilterText, PostType);
      if(unreadonly) allposts = allposts.Where(itm => itm.Read == false);

      // The result is newest first by CreatedOrUpdatedDate. The query is lazy, so it is evaluated
      // again on each enumeration.
      return allposts.OrderByDescending(p => p.CreatedOrUpdatedDate);
    }

    /// <summary>
    /// The given holders are searched as passed in, without the Disabled filter that GetPosts
    /// applies.
    /// </summary>
    public IEnumerable<IPost> GetPostsFromStakeholders(List<FacebookStakeholder> holders, bool unreadonly) {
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
