using System;
using System.Collections.Generic;

namespace FBReader.Core {
    /// <summary>
    /// Mail comments are equal when their ToString texts match.
    /// </summary>
    public class MailCommentContentComparer : IEqualityComparer<IMailComment> {
        #region Methods

        public bool Equals(IMailComment x, IMailComment y) {
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
            {
                return Object.ReferenceEquals(x, y);
            }
            else
                return x.ToString().Equals(y.ToString());
        }

        /// <summary>
        /// The hash uses ToString, as Equals does, so equal text under different IDs is found.
        /// </summary>
        public int GetHashCode(IMailComment obj) {
            if (Object.ReferenceEquals(obj, null)) throw new ArgumentNullException();
            return obj.ToString().GetHashCode();
        }

        #endregion
    }
}
