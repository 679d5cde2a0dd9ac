/*
 * Treats two mail comments as equal when their IDs are equal. Two nulls count as equal.
 * GetHashCode throws on null, and equal IDs always give the same hash.
 */
using System;
using System.Collections.Generic;


namespace FBReader.Core
{
	/// <summary>
	/// Compares mail comments by their ID.
	/// </summary>
	public class MailCommentIDComparer: IEqualityComparer<IMailComment>
	{
        public bool Equals(IMailComment x, IMailComment y)
        {
            if (x == null || y == null)
                return (x == y);
            return x.ID.Equals(y.ID);
        }
        
        public int GetHashCode(IMailComment obj)
        {
            if (obj == null)
                throw new ArgumentNullException();
            return obj.ID.GetHashCode();
        }
	}
}
