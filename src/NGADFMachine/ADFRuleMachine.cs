/*
 * Converts ADF rule sets to and from the hex text buffer the scanner takes, and reads and writes
 * the rule library as signed XML. InitialiseADF builds, from the codec definition file, the action
 * library and key code tables that every decode looks bytes up in. ADFCodecDefPath must therefore
 * be set before buffers or library files are read. GetADFRuleLibrary reads a library,
 * ImportFromFile merges a file into the installed one, and SaveRuleToLibrary writes it back
 * through ExportToFile, which adds the self hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NGSolutionGlobals;
using NGValidator;

namespace NGADFMachine
{
    /// <summary>
    /// ADF buffer codec and rule library.
    /// Buffer (parameter 392): hex bytes "0xNN " holding, per rule, its length (bytes after the length byte),
    /// its rule-set index and its actions (value, then the key code for a send-key action); a zero byte ends it.
    /// Library and .adf files: &lt;adf-library&gt; of &lt;rule name version&gt; elements holding the rule's action bytes,
    /// signed as the validator checks them.
    /// </summary>
    public class ADFRuleMachine
    {
        /// <summary>
        /// Both paths live on this shared instance, so every caller reads and writes the same
        /// files.
        /// </summary>
        public static ADFRuleMachine Instance { get; } = new ADFRuleMachine();

        public string ADFCodecDefPath { get; set; }

        public string ADFLibraryPath { get; set; }

        #region Codec

        public ADFGlobalData InitialiseADF(string adfVersion)
        {
            // A null capability list and maximal sizes admit every action of the version; the
            // library readers use this form.
            return InitialiseADF(adfVersion, null, int.MaxValue, int.MaxValue, int.MaxValue);
        }

        /// <summary>
        /// Reads the codec definition: key groups (a send-key action 0x40 + type for each) and the actions of
        /// this ADF version that the scanner's capabilities allow (all of them when supportedCapabilityIDs is null)
        /// </summary>
        public ADFGlobalData InitialiseADF(string adfVersion, List<string> supportedCapabilityIDs, int actionMemChunkSize, int criteriaMemChunkSize, int bufferSize)
        {
            // The definition file is loaded again on every call, so reading a library reloads it
            // once for each rule.
            XElement definition = XDocument.Load(ADFCodecDefPath).Root;
            ADFGlobalData globalData = new ADFGlobalData { Version = adfVersion, ActionMemChunkSize = actionMemChunkSize, BufferSize = bufferSize };

            foreach (XElement group in definition.Elements("key-group"))
            {
                int type = (int)group.Attribute("type");
                ADFKeyCodeGroup keyCodeGroup = new ADFKeyCodeGroup();
                // Each key group becomes one send-key action, e.g. group type 2 gives action value
                // 0x42 (66).
                ADFAction sendKey = new ADFAction { ADFValue = 0x40 + type };
                // ToDictionary throws when two key elements of a group share a code.
                Dictionary<int, string> keys = group.Elements("key").ToDictionary(k => (int)k.Attribute("code"), k => k.Value);
                if (group.Attribute("first") != null)
                {
                    // A first/last range adds each code as its character, e.g. 65 to 67 adds "A",
                    // "B" and "C"; Add throws if a code is also listed as a key element.
                    for (int code = (int)group.Attribute("first"); code <= (int)group.Attribute("last"); code++)
                    {
                        keys.Add(code, ((char)code).ToString());
                    }
                }
                foreach (KeyValuePair<int, string> key in keys)
                {
                    // For example, type 2 and code 65 give 2065; encodeActions gets the code back
                    // with % 1000, which holds only for codes below 1000.
                    ADFKeyCode keyCode = new ADFKeyCode { KeyCodeASCII = type * 1000 + key.Key };
                    // Keyed by the key's text for display, and by its code byte for decoding.
                    keyCodeGroup.KeyCodes.Add(key.Value, keyCode);
                    sendKey.KeyCodeList.Add(key.Key, keyCode);
                }
                globalData.KeyCodeGroups.Add((string)group.Attribute("name"), keyCodeGroup);
                // Adding an action value that is already present throws, including an action
                // element reusing a send-key value.
                globalData.ActionLibrary.Actions.Add(sendKey.ADFValue, sendKey);
            }

            foreach (XElement action in definition.Elements("action"))
            {
                string version = (string)action.Attribute("version");
                string capability = (string)action.Attribute("capability");
                // For example, an action marked version 2.1 is left out for ADF version 2.0; an
                // action with no version or no capability is kept.
                if ((version == null || new Version(version) <= new Version(adfVersion))
                    && (capability == null || supportedCapabilityIDs == null || supportedCapabilityIDs.Contains(capability)))
                {
                    int value = Convert.ToInt32((string)action.Attribute("value"), 16);
                    globalData.ActionLibrary.Actions.Add(value, new ADFAction { ADFValue = value });
                }
            }

            // These tab and enter buffers are complete one-rule buffers in rule set 0.
            globalData.AppendATabADFBuffer = singleRuleBuffer(definition.Element("append-tab").Value);
            globalData.AppendAnEnterADFBuffer = singleRuleBuffer(definition.Element("append-enter").Value);
            return globalData;
        }

        public string GetADFBuffer(Dictionary<int, ADFRuleSet> ruleSets, GlobalEnumerations.ADFBufferType bufferType)
        {
            // ENHANCED shows every rule; the buffer for the scanner holds only the valid ones
            List<int> bytes = new List<int>();
            // Rules are written in the order the dictionary enumerates its sets.
            foreach (KeyValuePair<int, ADFRuleSet> ruleSet in ruleSets)
            {
                foreach (ADFRule rule in ruleSet.Value.Rules)
                {
                    if (bufferType == GlobalEnumerations.ADFBufferType.ENHANCED || rule.IsValid)
                    {
                        // The length byte counts the set index plus the action bytes, so
                        // ActionBytes has to match the bytes encodeActions writes, or decoding
                        // loses step.
                        bytes.Add(rule.ActionBytes + 1);
                        bytes.Add(ruleSet.Key);
                        bytes.AddRange(encodeActions(rule));
                    }
                }
            }
            // The closing zero is what GetADFRuleSets stops at; with no rules the buffer is just
            // "0x00 ".
            bytes.Add(0);
            return toHex(bytes);
        }

        public Dictionary<int, ADFRuleSet> GetADFRuleSets(string adfBuffer, ref ADFGlobalData globalData)
        {
            int[] bytes = fromHex(adfBuffer);
            Dictionary<int, ADFRuleSet> ruleSets = new Dictionary<int, ADFRuleSet>();
            // Set 0 is always present, even for an empty buffer.
            ruleSets.Add(0, new ADFRuleSet(0, "0", ref globalData));

            // For example, "0x03 0x01 0x42 0x41 0x00" gives length 3, set 1 and actions 0x42 0x41;
            // i then moves to 4, where the zero ends the loop. A buffer without the zero runs past
            // the array and throws IndexOutOfRangeException.
            for (int i = 0; bytes[i] != 0; i += bytes[i] + 1)
            {
                int set = bytes[i + 1];
                if (!ruleSets.ContainsKey(set))
                {
                    ruleSets.Add(set, new ADFRuleSet(set, set.ToString(), ref globalData));
                }
                ADFRule rule = new ADFRule(ref globalData, false);
                // Skips the length and set bytes, then takes length − 1 action bytes.
                rule.ADFActions = decodeActions(bytes.Skip(i + 2).Take(bytes[i] - 1).ToArray(), globalData);
                ruleSets[set].Rules.Add(rule);
            }
            return ruleSets;
        }

        private static List<int> encodeActions(ADFRule rule)
        {
            List<int> bytes = new List<int>();
            foreach (ADFAction action in rule.ADFActions)
            {
                bytes.Add(action.ADFValue);
                if (action.Size > 1)
                {
                    // Recovers the key code byte from type * 1000 + code.
                    bytes.Add(action.CurrentValue.KeyCodeASCII % 1000);
                }
            }
            return bytes;
        }

        private static List<ADFAction> decodeActions(int[] bytes, ADFGlobalData globalData)
        {
            List<ADFAction> actions = new List<ADFAction>();
            for (int i = 0; i < bytes.Length; i++)
            {
                ADFAction action = globalData.ActionLibrary.GetActionByADFValue(bytes[i]);
                if (action.Size > 1)
                {
                    // The following byte is the key code, and ++i consumes it so the loop does not
                    // read it as an action.
                    action.SetCurrentValue(action.KeyCodeList[bytes[++i]]);
                }
                actions.Add(action);
            }
            return actions;
        }

        private static string singleRuleBuffer(string actionBytes)
        {
            int[] actions = fromHex(actionBytes);
            // For example, "0x42 0x09" becomes "0x03 0x00 0x42 0x09 0x00 ": length, set 0,
            // actions, end.
            return toHex(new[] { actions.Length + 1, 0 }.Concat(actions).Concat(new[] { 0 }));
        }

        private static string toHex(IEnumerable<int> bytes)
        {
            // Writes uppercase digits; fromHex accepts either case.
            return string.Concat(bytes.Select(b => "0x" + b.ToString("X2") + " "));
        }

        private static int[] fromHex(string hex)
        {
            // Splits on any whitespace; Convert.ToInt32 with base 16 also takes the "0x" prefix.
            return hex.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToInt32(b, 16)).ToArray();
        }

        #endregion

        #region Rule library

        public List<ADFRule> GetADFRuleLibrary()
        {
            // A missing library file reads as an empty library.
            return File.Exists(ADFLibraryPath) ? GetADFRuleLibrary(ADFLibraryPath) : new List<ADFRule>();
        }

        public List<ADFRule> GetADFRuleLibrary(string filePath)
        {
            // The file is read outside the try block, so a missing or unreadable file throws its
            // own I/O exception rather than the library one.
            string text = File.ReadAllText(filePath);
            List<ADFRule> rules = new List<ADFRule>();
            try
            {
                foreach (XElement element in XDocument.Parse(text).Root.Elements("rule"))
                {
                    // Each rule is decoded with the codec of its own stored version, all
                    // capabilities admitted.
                    ADFGlobalData globalData = InitialiseADF((string)element.Attribute("version"));
                    ADFRule rule = new ADFRule(ref globalData, true) { Name = (string)element.Attribute("name") };
                    rule.ADFActions = decodeActions(fromHex(element.Value), globalData);
                    rules.Add(rule);
                }
            }
            catch (Exception)
            {
                // Any parse or decode failure becomes the library exception, without the original
                // details.
                throw new ADFRuleLibraryLoadingFailedException();
            }
            return rules;
        }

        public void ExportToFile(List<ADFRule> ruleLibrary, string filePath)
        {
            new XElement("adf-library", ruleLibrary.Select(r => new XElement("rule",
                new XAttribute("name", r.Name), new XAttribute("version", r.GlobalData.Version), toHex(encodeActions(r)).Trim()))).Save(filePath);
            // The saved file is signed in place; if signing fails, an IOException carrying the
            // path is thrown.
            if (!Validator.AddSelfHash(filePath))
            {
                throw new IOException(filePath);
            }
        }

        /// <summary>
        /// Writes the installed library; false (nothing written) when two rules share a name
        /// </summary>
        public bool SaveRuleToLibrary(List<ADFRule> ruleLibrary)
        {
            if (ruleLibrary.Select(r => r.Name).Distinct().Count() != ruleLibrary.Count)
            {
                return false;
            }
            // Creates the folder part of the path, cut at its last separator; a path with neither
            // slash gives Remove(-1), which throws.
            Directory.CreateDirectory(ADFLibraryPath.Remove(ADFLibraryPath.LastIndexOfAny(new[] { '\\', '/' })));
            ExportToFile(ruleLibrary, ADFLibraryPath);
            return true;
        }

        /// <summary>
        /// Adds the rules of an .adf or .adflib file to the installed library; a rule whose name is taken
        /// replaces the installed one only when overwrite is set
        /// </summary>
        public void ImportFromFile(string filePath, bool overwrite)
        {
            List<ADFRule> library = GetADFRuleLibrary();
            foreach (ADFRule rule in GetADFRuleLibrary(filePath))
            {
                // Names are matched exactly. If the imported file holds two rules of one name, the
                // second finds the first and replaces it only when overwrite is set.
                int index = library.FindIndex(r => r.Name == rule.Name);
                if (index < 0)
                {
                    library.Add(rule);
                }
                else if (overwrite)
                {
                    library[index] = rule;
                }
            }
            // The whole merged library is rewritten, or nothing is written when it holds duplicate
            // names.
            SaveRuleToLibrary(library);
        }

        #endregion
    }
}
