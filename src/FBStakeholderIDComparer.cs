using System;
using System.Collections.Generic;
namespace FBReader.Core
{
    /// <summary>
    /// FacebookStakholder comparer, compares the stakeholder by Id
    /// </summary>
    public class FBStakeholderIDComparer : IEqualityComparer<FacebookStakeholder>
    {
        #region IEqualityComparer<FacebookStakeholder> Members
        /// <summary>
        /// Gets an equals comparing of two objects
        /// </summary>
        /// <param name="x">First object</param>
        /// <param name="y">Second object</param>
        /// <returns>True or false</returns>
        public bool Equals(FacebookStakeholder x, FacebookStakeholder y)
        {
            // Two nulls count as equal, and a null never equals a non-null.
            if (x == null || y == null) return x == y;
            return x.ID.Equals(y.ID);
        }

        /// <summary>
        /// Gets the hashcode
        /// </summary>
        /// <param name="obj">An object</param>
        /// <returns>The Hash code of the given object</returns>
        public int GetHashCode(FacebookStakeholder obj)
        {
            // Hashing a null is rejected, so null keys cannot go into hashed collections that use
            // this comparer.
            if (obj == null) throw new ArgumentNullException();
            return obj.ID.GetHashCode();
        }
        #endregion
    }
}
