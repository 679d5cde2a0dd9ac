using System;
using System.Collections.Generic;

namespace FBReader.Core
{
    /// <summary>
    /// Posts are the same when their IDs are equal, whatever their content.
    /// </summary>
    public class PostIDComparer : IEqualityComparer<IPost>
    {
        public bool Equals(IPost x, IPost y)
        {
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return Object.ReferenceEquals(x, y);
            return x.ID.Equals(y.ID);
        }

        public int GetHashCode(IPost obj)
        {
            if (Object.ReferenceEquals(obj, null)) throw new ArgumentNullException();
            return obj.ID.GetHashCode();
        }
    }
}
