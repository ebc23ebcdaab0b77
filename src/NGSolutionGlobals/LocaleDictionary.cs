using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public static class LocaleDictionary
    {
        private static Dictionary<int, string> _dictionary = new Dictionary<int, string>();
        private static string _languageName;
        private static string _languageCode;
        private static float _version;

        public static void SetLocaleDictionary(Dictionary<int, string> dictionary, string languageName, string languageCode, float version)
        {
            _dictionary = dictionary;
            _languageName = languageName;
            _languageCode = languageCode;
            _version = version;
        }
    }
}
