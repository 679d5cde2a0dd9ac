using System;
using System.Collections.Generic;
using System.Linq;

namespace FBReader.Core
{
    /// <summary>
    /// Exception holder for keeping the exception and the command
    /// that have raised the exception
    /// </summary>
    public class ExceptionHolder
    {
        /// <summary>
        /// Gets the exception 
        /// </summary>
        public Exception Exception { get; internal set; }

        /// <summary>
        /// Gets or sets the time of the exception
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets the command that has raised the exception
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Default class constructor
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <param name="command">The command, which has raised the exception</param>
        public ExceptionHolder(Exception ex, string command)
        {
            Exception = ex;
            // Local time is used, so callers of GetExceptions must pass a local time for the
            // comparison to hold.
            Time = DateTime.Now;
            Command = command;
        }

        /// <summary>
        /// String representation of the exception
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // Only the first inner exception's message is included; deeper levels are dropped.
            var errorMessage = string.Format("Errors: {0} {1}",
                    Exception.Message,
                    Exception.InnerException != null ? Exception.InnerException.Message : string.Empty);
            return string.Format("{0}: {1}. Command: {2}", Time, errorMessage, Command);
        }
    }

    /// <summary>
    /// Static class for variables and methods which are shared in FBReader project
    /// </summary>
    public static class CoreShared
    {       
        /// <summary>
        /// Gets or sets the application settings, it's a singleton class
        /// </summary>
        public static AppSettings ApplicationSettings { get { return settings; } set { settings = value; } }

        /// <summary>
        /// Gets or sets the local facebook database 
        /// </summary>
        static DatabaseContainer FacebookDatabase { get; set; }

        private static AppSettings settings = null;
        /// <summary>
        /// All access to this shared list goes through lock on the list itself, so reads and writes
        /// from different threads do not overlap.
        /// </summary>
        static List<ExceptionHolder> exceptions = new List<ExceptionHolder>();      
        
        /// <summary>
        /// Records an exception along with the command that raised it.
        /// </summary>
        public static void AddException(Exception ex, string command)
        {
            ExceptionHolder excpHolder = new ExceptionHolder(ex, command);
            lock (exceptions)
            {
                // An AggregateException is not stored itself. Each of its direct inner exceptions
                // is stored as its own holder, all sharing the same command. In that case the
                // holder created above goes unused.
                if (ex is AggregateException)
                {
                    foreach (var itm in (ex as AggregateException).InnerExceptions)
                    {
                        exceptions.Add(new ExceptionHolder(itm, command));
                    }
                }
                else
                    exceptions.Add(excpHolder);
            }
        }

        /// <summary>
        /// Gets a list of exceptions occurred from the given date
        /// </summary>
        /// <param name="from">Date</param>
        /// <returns>List of exception from the given time</returns>
        public static List<ExceptionHolder> GetExceptions(DateTime from)
        {
            lock (exceptions)
            {
                // The result is a copy taken under the lock, so callers can enumerate it while new
                // exceptions are being added. The from bound is inclusive.
                return exceptions.Where(itm => itm.Time >= from).ToList();
            }
        }

    }
}
