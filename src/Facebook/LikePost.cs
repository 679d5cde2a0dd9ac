/*
 * Fixes the post kind to PostType.Like and passes every other argument to AbstractPost unchanged;
 * monitoredDays is 1 when not given.
 */
using System;
using System.Collections.Generic;

namespace FBReader.Core.Facebook
{
    [Serializable]
    public class LikePost : AbstractPost
    {
        public LikePost( Dictionary<string, object> postDicItems, FacebookStakeholder fromholder, FacebookStakeholder toholder, FacebookStakeholder belongsto, bool addtoList, IEqualityComparer<IPost> postcomparer, int monitoredDays = 1 )
        : base( postDicItems, fromholder, toholder, belongsto, addtoList, postcomparer, PostType.Like, monitoredDays )
        {
        }
    }
}
