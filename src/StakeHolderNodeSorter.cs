using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FBReader.Core
{
    /// <summary>
    /// Sorts the TreeNode which contains an item
    /// inherited from the FacebookStakholder.
    /// </summary>
    public class StakeHolderNodeSorter: IComparer<TreeNode>
    {
        /// <summary>
        /// Compares the two given TreeNodes objects and returns greater 
        /// or smaller or zero if the two nodes are equal
        /// </summary>
        /// <param name="x">First node</param>
        /// <param name="y">Second node</param>
        /// <returns></returns>
        #region IComparer<TreeNode> Members

        public int Compare(TreeNode x, TreeNode y)
        {
            // This orders nodes by unread news and wall feed count, highest first, and then by
            // name. Both nodes must be non-null and carry a FacebookStakeholder in Tag, or an
            // ArgumentException is thrown.
            if (x == null || y == null)
                throw new ArgumentException("Objects are not of type TreeNode");

            FacebookStakeholder xHolder = x.Tag as FacebookStakeholder;
            FacebookStakeholder yHolder = y.Tag as FacebookStakeholder;
            if (xHolder == null || yHolder == null)
                throw new ArgumentException("Tree Node Tags are not of type stakeHolders");

            // The return values are reversed so that a larger unread count sorts earlier. For
            // example, counts of 5 and 2 give -1, so the node with 5 comes first.
            if (xHolder.Posts.UnreadNewsAndWallFeedsPostsCount > yHolder.Posts.UnreadNewsAndWallFeedsPostsCount)
                return -1;
            else if (xHolder.Posts.UnreadNewsAndWallFeedsPostsCount < yHolder.Posts.UnreadNewsAndWallFeedsPostsCount)
                return 1;
            else
                return xHolder.Name.CompareTo(yHolder.Name);            
        }

        #endregion
    }
}
