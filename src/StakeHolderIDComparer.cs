/*
 * Treats StakeHolder instances as equal when their IDs match, for hash-based collections.
 */
using System;
using System.Collections.Generic;

namespace FBReader.Core
{
	
	public class StakeHolderIDComparer : IEqualityComparer<StakeHolder>
    {
		public bool Equals(StakeHolder x, StakeHolder y)
		{
			// Two nulls count as equal; null never equals a non-null holder.
			if(x == null || y == null)
				return x == y;

			return x.ID.Equals(y.ID);
		}

		public int GetHashCode(StakeHolder obj)
		{
			if(obj == null)
				throw new ArgumentNullException();

			return obj.ID.GetHashCode();
		}
	}
}
