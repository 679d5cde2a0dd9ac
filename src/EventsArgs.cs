/*
 * Defines the EventArgs payloads that the core raises to report refreshes, log messages, errors,
 * holder changes and single posts. Each type is set in its constructor. Most setters are
 * protected, but the internal Message, Holder, IsNewHolder, ErrorException and Post setters let
 * code in the same assembly change those values after construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FBReader.Core
{
    // typical Event args..

    public class Args : EventArgs
    {
        public Args()
            : base()
        {
        }
    }

    /// <summary>
    /// Carries the filter whose event is being raised. T is the filter's element type.
    /// </summary>
    public class FilterArgs<T> : EventArgs
    {
        public AbstractFilter<T> Filter { get; protected set; }

        public FilterArgs(AbstractFilter<T> filter)
        {
            this.Filter = filter;
        }
    }

    public class DBArgs : EventArgs
    {
        public DatabaseContainer DB { get; protected set; }

        public DBArgs(DatabaseContainer db)
        {
            this.DB = db;
        }
    }

    public class LogArgs : EventArgs
    {
        public string Message { get; protected set; }

        public LogArgs(string message)
        {
            this.Message = message;
        }
    }

    /// <summary>
    /// Carries a batch of posts together with a status text and the kind of post that was
    /// refreshed.
    /// </summary>
    public class PostRefreshArgs : EventArgs
    {
        public IEnumerable<IPost> Posts { get; protected set; }
        public string Message { get; internal set; }

        public PostType PostType { get; protected set; }

        public PostRefreshArgs(IEnumerable<IPost> posts, string msg, PostType type)
        {
            this.Posts = posts;
            this.Message = msg;
            this.PostType = type;
        }
    }

    /// <summary>
    /// Error defaults to null, so callers can build these args without supplying an exception.
    /// </summary>
    public class HolderLoadArgs : EventArgs
    {
        public FacebookStakeholder Holder { get; protected set; }
        public string Message { get; internal set; }
        public Exception Error { get; protected set; }

        public HolderLoadArgs(FacebookStakeholder holder, string msg, Exception error = null)
        {
            this.Holder = holder;
            this.Message = msg;
            this.Error = error;
        }
    }

    public class MailPostRefreshArgs : EventArgs
    {
        public IEnumerable<IMailPost> Posts { get; protected set; }
        public string Message { get; internal set; }
        public PostType PostType { get; protected set; }

        public MailPostRefreshArgs(IEnumerable<IMailPost> posts, string msg, PostType type)
        {
            this.Posts = posts;
            this.Message = msg;
            this.PostType = type;
        }
    }

    /// <summary>
    /// Results is typed as object, so a handler must cast it before using it. RefreshPostType
    /// records which kind of refresh produced it.
    /// </summary>
    public class GeneralRefreshArgs : EventArgs
    {
        public System.Object Results { get; protected set; }
        public string Message { get; internal set; }

        public RefreshPostType RefreshPostType { get; protected set; }


        public GeneralRefreshArgs(System.Object results, string msg, RefreshPostType type)
        {
            this.Results = results;
            this.Message = msg;
            this.RefreshPostType = type;
        }
    }

    /// <summary>
    /// IsNewHolder separates a holder that has just been added from one that already existed.
    /// </summary>
    public class StakeHolderArgs : EventArgs
    {
        public FacebookStakeholder Holder { get; internal set; }
        public bool IsNewHolder { get; internal set; }

        public StakeHolderArgs(FacebookStakeholder holder, bool newholder)
        {
            this.Holder = holder;
            this.IsNewHolder = newholder;
        }
    }

    public class ErrorArgs : EventArgs
    {
        public string Message { get; internal set; }
        public Exception ErrorException { get; internal set; }
        /// <summary>
        /// The message is copied from the exception, so passing null throws NullReferenceException
        /// here.
        /// </summary>
        public ErrorArgs(Exception ex)
        {
            this.ErrorException = ex;
            this.Message = ex.Message;
        }
    }

    public class PostArgs : EventArgs
    {
        public IPost Post { get; internal set; }

        public PostArgs(IPost post)
        {
            this.Post = post;
        }
    }
}
