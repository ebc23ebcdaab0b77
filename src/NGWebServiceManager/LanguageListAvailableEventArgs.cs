using System;

namespace NGWebServiceManager
{
    /// <summary>
    /// Event data signalling an available language list; it carries no fields.
    /// </summary>
    public class LanguageListAvailableEventArgs : EventArgs
    {
    }
}
