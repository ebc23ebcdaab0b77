/*
 * Turns the driver's licence parsing rules into the parameter buffer and back, and reads from the
 * codec definition file which options a parsing version supports. Init must load that file first;
 * until then the definition is empty and GetDLParsingGlobalData finds no version. Only Decode and
 * Encode handle the buffer layout. The public methods pass rules between them and
 * DLParsingParaCat, whose DefaultBuffer holds the default rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NGMDFCodec;
using NGSolutionGlobals;

namespace NGDLParsingCodec
{
    /// <summary>
    /// Encodes and decodes the driver's licence parsing buffer (parameter 646): per rule the number of its
    /// actions and the action codes, ended by 0x00. The codec definition names the versions and what each supports.
    /// </summary>
    public static class DLParsingCodec
    {
        private static XmlDocument _codecDefinition = new XmlDocument();

        public static void DLPBufferToDLPDom(ref DLParsingParaCat dlpParaCat, string buffer)
        {
            dlpParaCat.Rules = Decode(buffer);
        }

        public static void DLPDomToDLPBuffer(DLParsingParaCat dlpParaCat, out string buffer)
        {
            HexBuffer hex = Encode(dlpParaCat.Rules);
            // A buffer longer than the parameter's BufferSize is not cut short; the result is an
            // empty string instead.
            buffer = hex.Count <= dlpParaCat.BufferSize ? hex.ToString() : string.Empty;
        }

        public static DLParsingGlobalData GetDLParsingGlobalData(string dlpVersion)
        {
            foreach (XmlElement version in _codecDefinition.SelectNodes("/dlp-codec-def/version"))
            {
                // Versions are matched by their exact id, and no match returns null. An option is
                // on only when its attribute is exactly "true".
                if (version.GetAttribute("id") == dlpVersion)
                {
                    return new DLParsingGlobalData
                    {
                        SupportDateFormats = version.GetAttribute("date-formats") == "true",
                        SupportGenderOptions = version.GetAttribute("gender-options") == "true"
                    };
                }
            }
            return null;
        }

        public static void Init(string codecDefinitionFile)
        {
            _codecDefinition = new XmlDocument();
            _codecDefinition.Load(codecDefinitionFile);
        }

        public static void SetDefault(DLParsingParaCat dlpParaCat, string defaultBuffer)
        {
            dlpParaCat.DefaultBuffer = defaultBuffer;
            // Storing a new default also resets the current rules to that default.
            SetToDefault(dlpParaCat);
        }

        public static void SetToDefault(DLParsingParaCat dlpParaCat)
        {
            dlpParaCat.Rules = Decode(dlpParaCat.DefaultBuffer);
            dlpParaCat.DLSetting = GlobalEnumerations.DataFormattingSettings.RawOrDefault;
        }

        internal static bool IsDefault(DLParsingParaCat dlpParaCat)
        {
            // Both sides go through Encode, so the rules are compared by their bytes. The default
            // is decoded first so that it is normalized in the same way.
            return Encode(dlpParaCat.Rules).ToString() == Encode(Decode(dlpParaCat.DefaultBuffer)).ToString();
        }

        private static List<DLParsingRule> Decode(string buffer)
        {
            HexBuffer hex = new HexBuffer(buffer);
            List<DLParsingRule> rules = new List<DLParsingRule>();
            // The loop stops when one byte is left, the closing 0x00. For example, 02 0A 0B 01 0C
            // 00 gives the rules [10, 11] and [12].
            while (hex.Remaining > 1)
            {
                DLParsingRule rule = new DLParsingRule();
                rule.Actions.AddRange(hex.ReadBytes(hex.Read()).Select(b => (int)b));
                rules.Add(rule);
            }
            return rules;
        }

        private static HexBuffer Encode(List<DLParsingRule> rules)
        {
            HexBuffer hex = new HexBuffer();
            foreach (DLParsingRule rule in rules)
            {
                hex.Add(rule.Actions.Count);
                rule.Actions.ForEach(hex.Add);
            }
            // Encoding those two rules gives 02 0A 0B 01 0C 00 again, and an empty rule list gives
            // only 00.
            hex.Add(0);
            return hex;
        }
    }
}
