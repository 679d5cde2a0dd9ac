/*
 * Base class for filters that yield items of type T. Subclasses supply GetPosts and refresh
 * DisplayText, and the base holds the filter text, the active flag, the unread count and the
 * container.
 */
using System;
using System.Collections.Generic;

using Aggregator.Core;

namespace FBReader.Core
{
  [Serializable]
  public abstract class AbstractFilter<T>
  {
    protected string displayname;
    protected string filtettext;

    public DatabaseContainer FacebookContainer { get; protected set; }

    public abstract void UpdateDisplayText();

    public string DisplayText
    {
      get { return displayname; }
      protected set { displayname = value; }
    }

    public string FilterText
    {
      get { return filtettext; }
      set { filtettext = value; }
    }

    public bool ActiveFilter { get; set; }

    public int UnreadItems { get; set; }

    public abstract IEnumerable<T> GetPosts(bool unreadonly);

    /// <summary>
    /// Returns null unless a subclass overrides it, so callers must handle a null result.
    /// </summary>
    public virtual IEnumerable<IPost> GetPostsFromStakeholders(List<FacebookStakeholder> holders, bool unreadonly)
    {
      return null;
    }
  }
}
