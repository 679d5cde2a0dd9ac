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
            TreeNode tx = x;
            TreeNode ty = y;
            if (tx == null || ty == null)
                throw new ArgumentException("Objects are not of type TreeNode");

            FacebookStakeholder fbSH1 = tx.Tag as FacebookStakeholder;
            FacebookStakeholder fbSH2 = ty.Tag as FacebookStakeholder;
            if (fbSH1 == null || fbSH2 == null)
                throw new ArgumentException("Tree Node Tags are not of type stakeHolders");

            // The return values are reversed so that a larger unread count sorts earlier. For
            // example, counts of 5 and 2 give -1, so the node with 5 comes first.
            if (fbSH1.Posts.UnreadNewsAndWallFeedsPostsCount > fbSH2.Posts.UnreadNewsAndWallFeedsPostsCount)
                return -1;
            else if (fbSH1.Posts.UnreadNewsAndWallFeedsPostsCount < fbSH2.Posts.UnreadNewsAndWallFeedsPostsCount)
                return 1;
            else
                return fbSH1.Name.CompareTo(fbSH2.Name);            
        }

        #endregion
    }
}
