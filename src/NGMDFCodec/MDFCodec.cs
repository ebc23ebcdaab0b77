/*
 * Static MDF codec whose state is the codec definition, capability list and barcode list that Init
 * stores. GetMDFGlobalData picks the version element matching all three version strings and builds
 * its action library from it. Encode writes a category's flags, preferred symbol and valid rule
 * sets into a HexBuffer, and Decode reads the same layout back into the existing rule sets. The
 * two must stay in step field for field. Without Init, the definition is an empty document and
 * GetMDFGlobalData returns null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NGSolutionGlobals;

namespace NGMDFCodec
{
    /// <summary>
    /// Multicode data formatting: the versions of the codec definition and the MDF buffer (parameter 834).
    /// Buffer: 'M', flags, preferred symbol, then the valid rule sets with their rules and actions;
    /// "0x00 " when there is nothing for the scanner to do.
    /// </summary>
    public static class MDFCodec
    {
        /// <summary>
        /// Decode given this buffer throws, because 0x00 is not the marker.
        /// </summary>
        internal const string EmptyBuffer = "0x00 ";
        private const byte Marker = 0x4d;
        private static XmlDocument _codecDefinition = new XmlDocument();
        private static List<string> _supportedCapabilityIDs = new List<string>();
        private static List<BarcodeList> _barcodeList = new List<BarcodeList>();

        public static string ConvertHexBytesToString(string hexBytes)
        {
            // For example, "0x41 0x42" gives "AB"; a malformed token throws from HexBuffer.
            return Encoding.UTF8.GetString(new HexBuffer(hexBytes).ToArray());
        }

        public static string ConvertStringToHexBytes(string value)
        {
            HexBuffer buffer = new HexBuffer();
            buffer.AddBytes(Encoding.UTF8.GetBytes(value ?? ""));
            // Trim drops the space HexBuffer puts after the last byte.
            return buffer.ToString().Trim();
        }

        /// <summary>Whether each buffer made is also written to the application's Scripts folder.</summary>
        public static bool EnableSavingFlexiScript { get; set; }

        public static MDFGlobalData GetMDFGlobalData(string mdfVersion, string flexiScriptVersion, string buildBlocksVersion)
        {
            // The first version element matching all three strings wins; when none matches, null
            // is returned.
            foreach (XmlElement version in _codecDefinition.SelectNodes("/mdf-codec-def/version"))
            {
                if (version.GetAttribute("mdf") == mdfVersion && version.GetAttribute("flexiscript") == flexiScriptVersion &&
                    version.GetAttribute("buildblocks") == buildBlocksVersion)
                {
                    Dictionary<string, BarcodeList> barcodeTypes = new Dictionary<string, BarcodeList>();
                    foreach (BarcodeList barcode in _barcodeList)
                    {
                        // A later barcode with the same MDFValue replaces an earlier one.
                        barcodeTypes[barcode.MDFValue] = barcode;
                    }
                    return new MDFGlobalData
                    {
                        Version = mdfVersion,
                        FSVersion = flexiScriptVersion,
                        BuildBlksVersion = buildBlocksVersion,
                        BarcodeTypes = barcodeTypes,
                        ActionLibrary = new MDFActionLibrary(version.SelectNodes("action").Cast<XmlElement>()
                            .Where(o => o.GetAttribute("capability") == "" || _supportedCapabilityIDs.Contains(o.GetAttribute("capability")))
                            .Select(o => new MDFAction { MDFTag = o.GetAttribute("tag"), DataType = o.GetAttribute("data-type") }).ToList())
                    };
                }
            }
            return null;
        }

        public static void Init(string codecDefinitionFile, List<string> supportedCapabilityIDs, List<BarcodeList> barcodeList)
        {
            // A fresh document is made before loading, so a failed load leaves it empty.
            _codecDefinition = new XmlDocument();
            _codecDefinition.Load(codecDefinitionFile);
            _supportedCapabilityIDs = supportedCapabilityIDs;
            _barcodeList = barcodeList;
        }

        public static string MDFDomToMDFBuffer(MDFParaCat mdfParaCat)
        {
            string buffer = Encode(mdfParaCat);
            if (EnableSavingFlexiScript)
            {
                SaveScript("MDF", buffer);
            }
            return buffer;
        }

        internal static void SaveScript(string name, string buffer)
        {
            string folder = Paths.ApplicationData + @"\Scripts";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + @"\" + name + ".txt", buffer);
        }

        internal static string Encode(MDFParaCat mdfParaCat)
        {
            MDFPreferredSymbol symbol = mdfParaCat.PreferredSymbol;
            // Invalid rule sets are left out entirely; with none left and the symbol off, the
            // short empty buffer is returned.
            List<MDFRuleSet> ruleSets = mdfParaCat.RuleSets.Values.Where(o => o.IsValid).ToList();
            if (ruleSets.Count == 0 && !symbol.IsEnabled)
            {
                return EmptyBuffer;
            }
            HexBuffer hex = new HexBuffer();
            hex.Add(Marker);
            // For example, symbol enabled and discard set give 1 | 4 = 5, written as 0x05.
            hex.Add((symbol.IsEnabled ? 1 : 0) | (mdfParaCat.IsAllBarcodesWithInSingleFrame ? 2 : 0) |
                (mdfParaCat.DiscardBarcodeNotWithInPatternMatch ? 4 : 0) | (symbol.IsOverridenByMDF ? 8 : 0));
            // Written as a word, so times above 65535 throw.
            hex.AddWord(symbol.PriorotizationTime);
            // Written as invariant text, e.g. 1.5 becomes "1.5" behind length 3.
            hex.AddText(mdfParaCat.DecodeTimeMDF.ToString(CultureInfo.InvariantCulture));
            AddCriteria(hex, symbol.SelectedBarcodes, symbol.CodeLengthSelection, symbol.BarcodeLength,
                symbol.StringToMatchSelection, symbol.StringToMatchPosition, symbol.StringToMatch);
            // Set, rule and action counts each take one byte, so more than 255 of any throws.
            hex.Add(ruleSets.Count);
            foreach (MDFRuleSet ruleSet in ruleSets)
            {
                // The index is what Decode uses to find the same set again.
                hex.Add(ruleSet.Index);
                hex.Add(ruleSet.IsEnabled ? 1 : 0);
                hex.AddText(ruleSet.Prefix);
                hex.AddText(ruleSet.Suffix);
                hex.Add(ruleSet.Rules.Count);
                foreach (MDFRule rule in ruleSet.Rules)
                {
                    hex.Add(rule.PatternMatch ? 1 : 0);
                    hex.Add(rule.OutputIfMatch);
                    hex.Add(rule.OutputIfNotMatch);
                    AddCriteria(hex, rule.SelectedBarcodes, rule.CodeLengthSelection, rule.BarcodeLength,
                        rule.StringToMatchSelection, rule.StringToMatchPosition, rule.StringToMatch);
                    hex.Add(rule.MDFActions.Count);
                    foreach (MDFAction action in rule.MDFActions)
                    {
                        hex.AddText(action.MDFTag);
                        // A string action's values are joined with no separator, so ["ab", "c"] is
                        // written as "abc" and reads back as the one entry "abc".
                        hex.AddText(action.DataType.ToUpper() == "STRING" ?
                            string.Concat(action.CurrentStringValueList) : action.CurrentValue.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            return hex.ToString();
        }

        /// <summary>Reads a buffer made by <see cref="Encode"/> into the rule sets of the category; throws when it cannot.</summary>
        internal static void Decode(string buffer, MDFParaCat mdfParaCat)
        {
            HexBuffer hex = new HexBuffer(buffer);
            // The first byte must be the marker.
            if (hex.Read() != Marker)
            {
                throw new InvalidDataException("Not an MDF buffer.");
            }
            MDFPreferredSymbol symbol = mdfParaCat.PreferredSymbol;
            int flags = hex.Read();
            symbol.IsEnabled = (flags & 1) != 0;
            mdfParaCat.IsAllBarcodesWithInSingleFrame = (flags & 2) != 0;
            mdfParaCat.DiscardBarcodeNotWithInPatternMatch = (flags & 4) != 0;
            symbol.IsOverridenByMDF = (flags & 8) != 0;
            symbol.PriorotizationTime = hex.ReadWord();
            mdfParaCat.DecodeTimeMDF = double.Parse(hex.ReadText(), CultureInfo.InvariantCulture);
            int lengthSelection, stringSelection, stringPosition;
            ReadCriteria(hex, mdfParaCat.GlobalData, symbol.SelectedBarcodes, out lengthSelection, symbol.BarcodeLength,
                out stringSelection, out stringPosition, symbol.StringToMatch);
            symbol.CodeLengthSelection = lengthSelection;
            symbol.StringToMatchSelection = stringSelection;
            symbol.StringToMatchPosition = stringPosition;
            // Every set's rules are cleared first, so sets missing from the buffer end with no
            // rules but keep their prefix, suffix and enabled state.
            foreach (MDFRuleSet ruleSet in mdfParaCat.RuleSets.Values)
            {
                ruleSet.Rules.Clear();
            }
            for (int setCount = hex.Read(); setCount > 0; setCount--)
            {
                int index = hex.Read();
                // First throws when no set has the index; the category must already hold every set
                // the buffer names.
                MDFRuleSet ruleSet = mdfParaCat.RuleSets.Values.First(o => o.Index == index);
                ruleSet.IsEnabled = hex.Read() == 1;
                ruleSet.Prefix = hex.ReadText();
                ruleSet.Suffix = hex.ReadText();
                MDFGlobalData globalData = mdfParaCat.GlobalData;
                for (int ruleCount = hex.Read(); ruleCount > 0; ruleCount--)
                {
                    // Decoded rules get an empty name and are numbered in the order they are read.
                    MDFRule rule = new MDFRule(ref globalData) { Index = ruleSet.Rules.Count, Name = "" };
                    rule.PatternMatch = hex.Read() == 1;
                    rule.OutputIfMatch = hex.Read();
                    rule.OutputIfNotMatch = hex.Read();
                    ReadCriteria(hex, globalData, rule.SelectedBarcodes, out lengthSelection, rule.BarcodeLength,
                        out stringSelection, out stringPosition, rule.StringToMatch);
                    rule.CodeLengthSelection = lengthSelection;
                    rule.StringToMatchSelection = stringSelection;
                    rule.StringToMatchPosition = stringPosition;
                    for (int actionCount = hex.Read(); actionCount > 0; actionCount--)
                    {
                        // Actions are looked up by their tag text.
                        MDFAction action = globalData.ActionLibrary.GetActionByMDFValue(hex.ReadText());
                        string value = hex.ReadText();
                        if (action.DataType.ToUpper() == "STRING")
                        {
                            action.CurrentStringValueList.Add(value);
                        }
                        else
                        {
                            // Non-string values must be invariant integers, otherwise int.Parse
                            // throws.
                            action.CurrentValue = int.Parse(value, CultureInfo.InvariantCulture);
                        }
                        rule.MDFActions.Add(action);
                    }
                    ruleSet.AddRule(ref rule);
                }
            }
        }

        private static void AddCriteria(HexBuffer hex, List<BarcodeList> barcodes, int lengthSelection, List<int> lengths,
            int stringSelection, int stringPosition, List<string> strings)
        {
            // The layout is: barcode count and each barcode's MDFValue, the length selection, the
            // length count and each length as a word, the string selection, the position as a
            // word, and the string count and each string.
            hex.Add(barcodes.Count);
            barcodes.ForEach(o => hex.AddText(o.MDFValue));
            hex.Add(lengthSelection);
            hex.Add(lengths.Count);
            lengths.ForEach(hex.AddWord);
            hex.Add(stringSelection);
            hex.AddWord(stringPosition);
            hex.Add(strings.Count);
            strings.ForEach(hex.AddText);
        }

        private static void ReadCriteria(HexBuffer hex, MDFGlobalData globalData, List<BarcodeList> barcodes, out int lengthSelection,
            List<int> lengths, out int stringSelection, out int stringPosition, List<string> strings)
        {
            // The caller's lists are cleared and refilled in place.
            barcodes.Clear();
            for (int count = hex.Read(); count > 0; count--)
            {
                // A barcode value missing from BarcodeTypes throws KeyNotFoundException.
                barcodes.Add(globalData.BarcodeTypes[hex.ReadText()]);
            }
            lengthSelection = hex.Read();
            lengths.Clear();
            for (int count = hex.Read(); count > 0; count--)
            {
                lengths.Add(hex.ReadWord());
            }
            stringSelection = hex.Read();
            stringPosition = hex.ReadWord();
            strings.Clear();
            for (int count = hex.Read(); count > 0; count--)
            {
                strings.Add(hex.ReadText());
            }
        }
    }
}
