/*
 * Adds the content members of a post to the partial IPost: type, picture, link and owning holder.
 */
using System;
using System.Collections.Generic;
using Facebook;

namespace FBReader.Core
{
    public partial interface IPost
    {
        string Type { get; }
        string Picture { get; }
        string Link { get; }
        FacebookStakeholder BelongsTo { get; }
    }
}
