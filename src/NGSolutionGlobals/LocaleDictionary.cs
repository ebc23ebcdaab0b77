using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The texts of the language pack in use, by text id, for the program's windows.
    /// </summary>
    public static class LocaleDictionary
    {
        public static Dictionary<int, string> Dictionary { get; private set; } = new Dictionary<int, string>();

        public static string LanguageName { get; private set; }

        public static string LanguageCode { get; private set; }

        public static float Version { get; private set; }

        public static void SetLocaleDictionary(Dictionary<int, string> dictionary, string languageName, string languageCode, float version)
        {
            Dictionary = dictionary;
            LanguageName = languageName;
            LanguageCode = languageCode;
            Version = version;
        }
    }
}
