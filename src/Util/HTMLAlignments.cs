/*
 * Maps an alignment option to the word used in an HTML align attribute; any value other than
 * Center or Right gives left.
 */
using FBReader.Core;

namespace FBReader.Util
{
    public static class HTMLAlignments
    {
        public static string GetHTMLTag(AlignmentOptions alignment)
        {
            switch (alignment)
            {
                case AlignmentOptions.Center:
                    return "center";
                case AlignmentOptions.Right:
                    return "right";
                default:
                    return "left";
            }
        }
    }
}
