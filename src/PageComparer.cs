/*
 * Sets the equality rule for page insights: two pages match when both PageID and PageName are
 * equal, and two nulls match each other.
 */
using System;
using System.Collections.Generic;
using FBReader.Core.Insights;

namespace FBReader.Core {
  /// <summary>
  /// PagesComparer compares pages for page id and page name
  /// </summary>
  public class PageComparer : IEqualityComparer<PageInsights> {
    #region Methods

    public bool Equals(PageInsights x, PageInsights y) {
      if(Object.ReferenceEquals(x, null) ||
         Object.ReferenceEquals(y, null))
        return Object.ReferenceEquals(x, y);
      return x.PageID.Equals(y.PageID) && x.PageName.Equals(y.PageName);
    }

    public int GetHashCode(PageInsights obj) {
      if(Object.ReferenceEquals(obj, null)) throw new ArgumentNullException();
      // Hashing only PageID stays consistent with Equals, since equal pages always share their ID.
      return obj.PageID.GetHashCode();
    }

    #endregion
  }
}
