using System;

namespace NGPluginManager
{
    public class PluginManagerException : Exception
    {
        public ExceptionType ID { get; set; }
    }
}
