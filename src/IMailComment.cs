using System;
using FBReader.Core.Interfaces;

namespace FBReader.Core
{
    /// <summary>
    /// Mail message interface, used for predefine the message properties
    /// in order to be able to implement derived versions of message such as (facebook)
    /// </summary>
    public interface IMailComment : IDisplayedInSystemNotification
    {
        /// <summary>
        /// Comment Id
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Gets the stakholder who has sent the message
        /// </summary>
        FacebookStakeholder From { get; }        

        /// <summary>
        /// Gets the creation date of the message in UTC time format
        /// </summary>
        DateTime Created { get; }

        /// <summary>
        /// Gets the creation date of the message in local time format
        /// </summary>
        DateTime CreatedLocalTime { get; }

        /// <summary>
        /// Gets the contents of the message
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets or sets if the message is read or not
        /// </summary>
        bool Read { get; set; }

        /// <summary>
        /// Gets or sets the parent post of the message
        /// </summary>
        IMailPost ParentPost { get; set; }

        /// <summary>
        /// Displays message as html string, html markups will appear completely different string
        /// </summary>
        /// <returns></returns>
        String ToHTMLString();
    }
}
