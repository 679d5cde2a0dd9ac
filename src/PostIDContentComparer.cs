/*
 * Treats two posts as equal when their IDs match and each of the message, story, caption and
 * updated_time columns present in both posts holds the same text.
 */
using System;
using System.Collections.Generic;

namespace FBReader.Core {
  public class PostIDContentComparer : IEqualityComparer<IPost>
  {
    #region Methods

    public bool Equals(IPost x, IPost y)
    {
      bool result = true;
      if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
        return Object.ReferenceEquals(x, y);
      else if (!x.ID.Equals(y.ID))
        return false;
      else
      {

        // A column missing from either post is skipped and cannot make the posts unequal; for
        // example, the same ID, equal messages and no story in y still match.
        if (x.Columns.ContainsKey("message") && y.Columns.ContainsKey("message")) result = x.Columns["message"].ToString().Equals(y.Columns["message"].ToString());
        if (!result) return false;

        if (x.Columns.ContainsKey("story") && y.Columns.ContainsKey("story")) result = x.Columns["story"].ToString().Equals(y.Columns["story"].ToString());
        if (!result) return false;

        if (x.Columns.ContainsKey("caption") && y.Columns.ContainsKey("caption")) result = x.Columns["caption"].ToString().Equals(y.Columns["caption"].ToString());
        if (!result) return false;

        if (x.Columns.ContainsKey("updated_time") && y.Columns.ContainsKey("updated_time")) result = x.Columns["updated_time"].ToString().Equals(y.Columns["updated_time"].ToString());

        return result;
      }
    }

    public int GetHashCode(IPost obj)
    {
      if (Object.ReferenceEquals(obj, null)) throw new ArgumentNullException();
      // Hashing only the ID agrees with Equals, which never matches posts with different IDs.
      return obj.ID.GetHashCode();
    }

    #endregion
  }
}
