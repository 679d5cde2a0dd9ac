// Stand-in for the Facebook C# SDK (not served here): only the members FBReader.Core calls.
using System;
using System.Collections.Generic;

namespace Facebook
{
    /// <summary>
    /// A JSON array of the Graph answer.
    /// </summary>
    [Serializable]
    public class JsonArray : List<object>
    {
    }
}
