namespace FBReader.Core
{
    /// <summary>
    /// Specifies which type of posts should be displayed
    /// </summary>
    public enum DisplayedFacebookItem
    {
        /// <summary>
        /// NewsFeed posts will be displayed (for 'Me' or 'Friend lists')
        /// </summary>
        NewsFeed,

        /// <summary>
        /// Status posts will be displayed (for Friends, Pages, Groups)
        /// </summary>
        Statuses,

        /// <summary>
        /// Photo posts will be displayed (for Friends, Pages, Groups)
        /// </summary>
        Photos,

        /// <summary>
        /// Like posts will be displayed (for Friends)
        /// </summary>
        Likes,
        
        /// <summary>
        /// Posts I wrote are displayed (for Friends)
        /// </summary>
        CommentedOn,

        /// <summary>
        /// New friend posts will be displayed (for Friends)
        /// </summary>
        NewFriends,

        /// <summary>
        /// Displays only user-defined posts
        /// </summary>
        UserDefined,
        
        /// <summary>
        /// Displays all posts of that type
        /// </summary>
        All,

        /// <summary>
        /// Displays only posts from user's wall
        /// </summary>
        WallFeed
    }
}
