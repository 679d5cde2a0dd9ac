using System;

namespace FBReader.Core
{
    /// <summary>
    /// Specifies the alignment option in the EditForm
    /// </summary>
    [Serializable]
    public enum AlignmentOptions
    {
        /// <summary>
        /// Being Serializable, these names and their order may matter to stored settings.
        /// </summary>
        Left,
        Center,
        Right
    }
}
