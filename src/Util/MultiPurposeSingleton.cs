using System;

namespace FBReader.Util
{
    /// <summary>
    /// One instance of T for the process, made on first use.
    /// </summary>
    public static class MultiPurposeSingleton<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T UniqueInstance
        {
            get { return instance.Value; }
        }
    }
}
