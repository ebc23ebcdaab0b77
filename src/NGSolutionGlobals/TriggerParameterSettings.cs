/*
 * Keeps one shared XML settings document, which Init loads from a file.
 */
using System;
using System.Xml;

namespace NGSolutionGlobals
{
    public static class TriggerParameterSettings
    {
        private static XmlDocument _settings = new XmlDocument();

        public static void Init(string settingsFilePath)
        {
            _settings = new XmlDocument();
            // The field is replaced before loading, so a failed load leaves an empty document and
            // the previous one is lost.
            _settings.Load(settingsFilePath);
        }
    }
}
