using System;

namespace NGPluginManager
{
    /// <summary>
    /// A plug-in import that failed, with the reason.
    /// </summary>
    public class PluginManagerException : Exception
    {
        public PluginManagerException(ExceptionType id, string message) : base(message)
        {
            ID = id;
        }

        public ExceptionType ID { get; }
    }
}
