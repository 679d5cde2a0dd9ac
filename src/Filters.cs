/*
 * Holds two lists, post filters and notification filters. Each getter replaces a null list with a
 * new empty one and stores it. As a result, callers and the two emptiness checks never receive
 * null, even after null is assigned through a setter.
 */
using System;
using System.Collections.Generic;

namespace FBReader.Core
{
  [Serializable]
  public class Filters
  {
    protected List<PostFilter> Postsfilters;
    protected List<NotificationsFilter> Notificationsfilters;

    public List<PostFilter> PostsFilters
    {
      get { return this.Postsfilters ?? (this.Postsfilters = new List<PostFilter>()); }
      set { this.Postsfilters = value; }
    }

    public List<NotificationsFilter> NotificationsFilters
    {
      get { return this.Notificationsfilters ?? (this.Notificationsfilters = new List<NotificationsFilter>()); }
      set { this.Notificationsfilters = value; }
    }

    public bool IsEmptyPostsFilters
    {
      get { return PostsFilters.Count == 0; }
    }

    public bool IsEmptyNotificationsFilters
    {
      get { return NotificationsFilters.Count == 0; }
    }

    public Filters()
    {
      // Both lists start empty with zero capacity.
      PostsFilters = new List<PostFilter>(0);
      NotificationsFilters = new List<NotificationsFilter>(0);
    }
  }
}
