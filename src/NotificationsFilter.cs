/*
 * Lists the notifications that match the filter text, newest first, and keeps a display label with
 * the unread count. The constructor stores the container and the text before it calls
 * UpdateDisplayText, because that method needs both to run GetPosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aggregator.Core;

namespace FBReader.Core {
  /// <summary>
  /// NotificationsFilter is a filterClass to search in all notifications
  /// </summary>
  [Serializable]
  public class NotificationsFilter : AbstractFilter<IRSSPost> {
    #region Constructors & Destructor

    public NotificationsFilter(DatabaseContainer fbContainer, string filtertext) {
      if(fbContainer == null) throw new ArgumentNullException("fbContainer");
      if(filtertext == null) throw new ArgumentNullException("filtertext");
      FacebookContainer = fbContainer;
      FilterText = filtertext;
      UpdateDisplayText();
    }

    #endregion

    #region Methods

    public sealed override void UpdateDisplayText() {
      var datas = GetPosts(false);
      DisplayText = FilterText;

      // Items marked IgnoreThisPost are left out of the count; for example, 5 matches with 2 read
      // and 1 unread but ignored give UnreadItems 2 and the label FilterText plus " (2)", while 0
      // leaves the label bare.
      UnreadItems = datas.Count(itm => !itm.Read && itm.IgnoreThisPost == false);
      if(UnreadItems > 0) DisplayText += String.Format(" ({0})", UnreadItems);
    }

    /// <summary>
    /// GetPosts searches through all the posts in the notifications
    /// </summary>
    public override IEnumerable<IRSSPost> GetPosts(bool unreadonly) {
      var datas = Search.NotificationsSearch.SearchInAllNotifications(FacebookContainer, FilterText);
      // The unread filter is applied before sorting and, unlike the count, keeps ignored items.
      if(unreadonly) datas = datas.Where(itm => itm.Read == false);
      return datas.OrderByDescending(p => p.Date);
    }

    #endregion
  }
}
