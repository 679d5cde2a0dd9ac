/*
 * Compares mail posts by ID alone, so two instances with the same ID count as one in sets and
 * lookups; null equals only null.
 */
using System;
using System.Collections.Generic;

namespace FBReader.Core
{
    public class MailPostIDComparer : IEqualityComparer<IMailPost>
    {
        #region IEqualityComparer<IMailPost> Members

        public bool Equals(IMailPost x, IMailPost y)
        {
            if( x == null || y == null )
                return x == y;

            return x.ID.Equals( y.ID );
        }

        public int GetHashCode(IMailPost obj)
        {
            if( obj == null )
                throw new ArgumentNullException();

            return obj.ID.GetHashCode();
        }

        #endregion
    }
}
