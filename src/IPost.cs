using System;
using System.Collections.Generic;
using Facebook;

namespace FBReader.Core
{
    public interface IPost
    {
        /// <summary>
        /// Posts are compared by ID elsewhere, so it has to identify a post uniquely.
        /// </summary>
        string ID { get; }
        string Title { get; }
        string Type { get; }
        string Picture { get; }
        string Link { get; }
        int RestrictionLevel { get; }
        FacebookStakeholder BelongsTo { get; }
        IDictionary<string, string> Columns { get; }
        string HTMLContent { get; }
        /// <summary>
        /// Read and IsHidden are settable so the interface can track reading state and hiding.
        /// </summary>
        bool Read { get; set; }
        bool IsHidden { get; set; }
        bool DisplayedInSystemNotification { get; set; }
    }
}
