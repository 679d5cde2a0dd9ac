/*
 * Event data carrying one exception, set at construction and changeable only by subclasses.
 */
using System;

namespace Aggregator.Core
{
    public class RSSErrorArgs : EventArgs
    {
        public Exception RSSException { get; protected set; }

        public RSSErrorArgs(Exception exception)
        {
            RSSException = exception;
        }
    }
}
