/*
 * Converts a scanner object's decoded settings back into hex-string values in its
 * RawParameterDictionary, judges whether a configuration fits an RSM or SPCI scanner, and writes
 * single parameters as XML attribute elements. The decoded settings cover ADF formatting, prefix
 * and suffix key codes, DL parsing, MDF and UDI rules, and the buffer under key "135".
 * RefreshScannerHexBuffers writes into the shared RawParameterDictionary and ADF category in
 * place, so code that reads raw values afterwards sees those writes. Each save wrapper forwards to
 * a SaveScannerConfiguration overload that also takes an EConfigurationProtocols value.
 * AppendParameterToConfig uses that same protocol value to decide which parameters are excluded
 * and how data types are written. The image-only helpers cut the caller's RawParameterGroups down
 * to the "IMAGING" group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using NGSolutionGlobals;
using NGSFDManager;
using NGWebServiceManager;
using NGADFMachine;
using NGDLParsingCodec;
using NGMDFCodec;
using NGSMSPackage;
using NGUDIParsingCodec;
using NGSynapseCodec;
using NGStatistics;

using NGApplicationManager.Properties;



namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region Save/Read Configuration
        /// <summary>
        /// This function reads the scanner configuration hex buffers in the RawParaterDictionary and refreshes the Handheld and ADF parameters.
        /// These parameters are decoded by the decoders and the DataObjectModel is updated
        /// </summary>
        /// <param name="ScannerObject">ScannerObject</param>
        public void RefreshScannerHexBuffers(Scanner ScannerObject)
        {
            // Key "135" is re-encoded from the scanner's current state through
            // EncodeSynapseBuffer. Any exception from the encoder is swallowed, and the existing
            // value stays as it was.
            if (ScannerObject.RawParameterDictionary.ContainsKey("135"))
            {
                try
                {
                    ScannerObject.RawParameterDictionary["135"].CurrentValue.Value = EncodeSynapseBuffer(ScannerObject);
                }
                catch (Exception)
                {
                }
            }

            // Each prefix or suffix slot counts as supported only when both IDs of its pair exist,
            // because a key code is split over two raw parameters: 98/104 for suffix 1, 100/106
            // for suffix 2 and 99/105 for the prefix.
            bool isSuffixSupported = ScannerObject.RawParameterDictionary.ContainsKey("98") &&
                ScannerObject.RawParameterDictionary.ContainsKey("104");
            bool isSuffix2Supported = ScannerObject.RawParameterDictionary.ContainsKey("100") &&
               ScannerObject.RawParameterDictionary.ContainsKey("106");
            bool isPrefixSupported = ScannerObject.RawParameterDictionary.ContainsKey("99") &&
                ScannerObject.RawParameterDictionary.ContainsKey("105");

            // "392" holds the ADF buffer and "235" the prefix/suffix selector. Either may be
            // absent, and every later write to them is guarded by these flags.
            bool isADFBufferSupported = ScannerObject.RawParameterDictionary.ContainsKey("392");
            bool isPrefixSuffixSupported = ScannerObject.RawParameterDictionary.ContainsKey("235");

            #region Reset8

            //ioctl iSeries combines the ADF Buffer and PrefixSuffix Enable/Disable into one barcode
            //When both ADF Buffer and PrefixSuffix Parameters are Send, there is some issue with parameter prioritization.
            //To avoid that this fix is being done

            if (isADFBufferSupported)
            {
                // The ADF buffer and the selector are both cleared before the ADF switch runs. A
                // setting that writes neither, such as NotSelected or a Tab/Enter case where no
                // support flag holds, therefore leaves them cleared rather than carrying an older
                // value. This reset runs even when ADFParameterCat is null.
                ScannerObject.RawParameterDictionary["392"].CurrentValue.Value = "0x00 ";
            }

            if (isPrefixSuffixSupported)
            {
                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("0");
            }

            #endregion Reset

            #region Set ADF Settings
            if (ScannerObject.ADFParameterCat != null)
            {
                // Exactly one formatting mode is applied. Prefix and Suffix share a case, and so
                // do Advanced and Destructive.
                switch (ScannerObject.ADFParameterCat.ADFSetting)
                {
                    case GlobalEnumerations.DataFormattingSettings.Tab:

                        // Tab prefers the prefix/suffix path. It writes "0x07"/"0x09" into the
                        // suffix 1 pair and sets the selector to "1". Only when that path is
                        // unavailable and "392" exists does it fall back to the stored AppendATab
                        // buffer. With neither available, nothing beyond the reset is written.
                        if (ScannerObject.ADFParameterCat.IsPrefixSuffixRequired && isSuffixSupported &&
                            isPrefixSuffixSupported)
                        {
                            ScannerObject.RawParameterDictionary["98"].CurrentValue.Value = "0x07";
                            ScannerObject.RawParameterDictionary["104"].CurrentValue.Value = "0x09";
                            ScannerObject.RawParameterDictionary["235"].SetCurrentValue("1");
                        }
                        else if (isADFBufferSupported)
                        {
                            //This portion of the code is specifically for the new Engine - 1.18.0
                            //and higher it has a new feature of usinng the DF Buffer.
                            //Which makes the virtual unit show the bad decode beep
                            //Defects in Tracker #11950 and #11986
                            ScannerObject.RawParameterDictionary["392"].CurrentValue.Value =
                                ScannerObject.ADFParameterCat.GlobalData.AppendATabADFBuffer;

                            // A property cannot be passed by ref in C#, so GlobalData is copied
                            // into a local variable before the call.
                            ADFGlobalData tmpGlobalData = ScannerObject.ADFParameterCat.GlobalData;

                            // RuleSets is rebuilt by decoding the buffer that was just written
                            // into "392", so the category's rules match the value that will be
                            // sent.
                            ScannerObject.ADFParameterCat.RuleSets =
                                ADFRuleMachine.Instance.GetADFRuleSets(
                                ScannerObject.ADFParameterCat.GlobalData.AppendATabADFBuffer, ref tmpGlobalData);

                            // The rebuilt rule sets must contain key 0 with at least one rule, or
                            // the indexers throw. That rule is given the localized display name.
                            ScannerObject.ADFParameterCat.RuleSets[0].Rules[0].Name = NGApplicationManagerRes.AppendATab;
                        }

                        break;
                    // Enter works like Tab. The prefix/suffix path puts "0x0d" into "104" instead
                    // of "0x09", and the buffer path uses AppendAnEnterADFBuffer.
                    case GlobalEnumerations.DataFormattingSettings.Enter:

                        //This portion of the code is specifically for the new Engine - 1.18.0
                        //and higher it has a new feature of usinng the DF Buffer.
                        //Which makes the virtual unit show the bad decode beep.
                        if (ScannerObject.ADFParameterCat.IsPrefixSuffixRequired && isSuffixSupported &&
                            isPrefixSuffixSupported)
                        {
                            ScannerObject.RawParameterDictionary["98"].CurrentValue.Value = "0x07";
                            ScannerObject.RawParameterDictionary["104"].CurrentValue.Value = "0x0d";
                            ScannerObject.RawParameterDictionary["235"].SetCurrentValue("1");
                        }
                        else if (isADFBufferSupported)
                        {
                            ScannerObject.RawParameterDictionary["392"].CurrentValue.Value =
                                ScannerObject.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer;

                            // Passed through a local variable for the ref argument, as in the Tab
                            // case.
                            ADFGlobalData tmpGlobalData = ScannerObject.ADFParameterCat.GlobalData;

                            ScannerObject.ADFParameterCat.RuleSets =
                                ADFRuleMachine.Instance.GetADFRuleSets(
                                ScannerObject.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer, ref tmpGlobalData);

                            ScannerObject.ADFParameterCat.RuleSets[0].Rules[0].Name = NGApplicationManagerRes.AppendAnEnter;
                        }

                        break;
                    case GlobalEnumerations.DataFormattingSettings.Advanced:
                    case GlobalEnumerations.DataFormattingSettings.Destructive:
                        if (isADFBufferSupported)
                        {
                            try
                            {
                                // Each rule set is copied with the same id and name, keeping only
                                // rules whose IsValid is true. The category's own RuleSets are not
                                // changed and still hold the invalid rules.
                                Dictionary<int, ADFRuleSet> filteredRuleSets = new Dictionary<int, ADFRuleSet>();

                                // Keys are visited in the dictionary's enumeration order, and each
                                // key is added once, so Add cannot hit a duplicate here.
                                foreach (int id in ScannerObject.ADFParameterCat.RuleSets.Keys)
                                {
                                    ADFGlobalData tmpGlobalData = ScannerObject.ADFParameterCat.GlobalData;

                                    filteredRuleSets.Add(id,
                                        new ADFRuleSet(id,
                                        ScannerObject.ADFParameterCat.RuleSets[id].Name, ref tmpGlobalData));

                                    foreach (ADFRule rule in ScannerObject.ADFParameterCat.RuleSets[id].Rules)
                                    {
                                        if (rule.IsValid)
                                        {
                                            filteredRuleSets[id].Rules.Add(rule);
                                        }
                                    }
                                }

                                // The filtered sets are encoded with buffer type
                                // With_PrefixSuffix_AND_TransmitFirst. If anything in the try
                                // block throws, the exception is swallowed and "392" keeps the
                                // "0x00 " written by the reset.
                                ScannerObject.RawParameterDictionary["392"].CurrentValue.Value =
                                    ADFRuleMachine.Instance.GetADFBuffer(filteredRuleSets,
                                    GlobalEnumerations.ADFBufferType.With_PrefixSuffix_AND_TransmitFirst);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    case GlobalEnumerations.DataFormattingSettings.Suffix:
                    case GlobalEnumerations.DataFormattingSettings.Prefix:
                        // A key code integer is split into its thousands part and its remainder,
                        // and each part is written as two hex digits. For example, KeyCodeASCII
                        // 2065 gives "0x02" in "99" and "0x41" in "105". Each slot is written only
                        // when its pair exists and its key code is not null.
                        if (isPrefixSupported && ScannerObject.ADFParameterCat.Prefix != null)
                        {
                            ScannerObject.RawParameterDictionary["99"].CurrentValue.Value = "0x" +
                                (ScannerObject.ADFParameterCat.Prefix.KeyCodeASCII / 1000).ToString("X2");
                            ScannerObject.RawParameterDictionary["105"].CurrentValue.Value = "0x" +
                                (ScannerObject.ADFParameterCat.Prefix.KeyCodeASCII % 1000).ToString("X2");
                        }
                        if (isSuffixSupported && ScannerObject.ADFParameterCat.Suffix1 != null)
                        {
                            ScannerObject.RawParameterDictionary["98"].CurrentValue.Value = "0x" +
                                (ScannerObject.ADFParameterCat.Suffix1.KeyCodeASCII / 1000).ToString("X2");
                            ScannerObject.RawParameterDictionary["104"].CurrentValue.Value = "0x" +
                                (ScannerObject.ADFParameterCat.Suffix1.KeyCodeASCII % 1000).ToString("X2");
                        }
                        // Suffix 2 also needs SupportSuffix2. This is the same condition the
                        // read-back below uses.
                        if (isSuffix2Supported && ScannerObject.ADFParameterCat.SupportSuffix2 &&
                            ScannerObject.ADFParameterCat.Suffix2 != null)
                        {
                            ScannerObject.RawParameterDictionary["100"].CurrentValue.Value = "0x" +
                                (ScannerObject.ADFParameterCat.Suffix2.KeyCodeASCII / 1000).ToString("X2");
                            ScannerObject.RawParameterDictionary["106"].CurrentValue.Value = "0x" +
                                (ScannerObject.ADFParameterCat.Suffix2.KeyCodeASCII % 1000).ToString("X2");
                        }
                        if (isPrefixSuffixSupported)
                        {
                            // Maps the chosen setting to a selector code in "235".
                            // UsePrefixAndSuffixADF writes nothing, so the selector keeps the "0"
                            // from the reset. A setting without a case here does the same.
                            switch (ScannerObject.ADFParameterCat.PrefixSuffixSetting)
                            {
                                case GlobalEnumerations.PrefixSuffixSettings.UsePrefixAndSuffixADF:
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisableADF:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("0");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisableSuffix1AndSuffix2:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("4");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisablePrefixAndSuffix1:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("5");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisablePrefixAndSuffix2:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("6");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisableSuffix1:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("7");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisableSuffix2:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("1");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisablePrefix:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("2");
                                    break;
                                case GlobalEnumerations.PrefixSuffixSettings.DisableSuffix:
                                    ScannerObject.RawParameterDictionary["235"].SetCurrentValue("3");
                                    break;
                            }
                        }
                        break;
                    case GlobalEnumerations.DataFormattingSettings.NotSelected:
                        break;
                }

                #region Disassemble ADF Buffers 8

                // After the switch, the key codes are read back from the raw pairs and matched
                // against the key code groups. Prefix, Suffix1 and Suffix2 then point at objects
                // that match the raw values, including values Tab or Enter just wrote and values
                // left over from earlier.
                bool keyCodeFound = false;
                int ascii = 0;

                if (isPrefixSupported)
                {
                    try
                    {
                        // Reverses the split. The fourth character of the first value is read as a
                        // decimal digit and multiplied by 1000, and the last two characters of the
                        // second value are read as hex. For example, "0x02" and "0x41" give 2000 +
                        // 65 = 2065. A first value such as "0x0A" makes int.Parse throw, and any
                        // parse failure falls back to 7013.
                        ascii = (int.Parse(ScannerObject.RawParameterDictionary["99"].CurrentValue.Value.Trim().Substring(3, 1))
                            * 1000)
                            + Convert.ToInt32(ScannerObject.RawParameterDictionary["105"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                    }
                    catch (Exception)
                    {
                        ascii = 7013;
                    }

                    // The first matching key code across all groups wins. If nothing matches,
                    // Prefix keeps whatever object it held before.
                    foreach (ADFKeyCodeGroup group in ScannerObject.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode keyCode in group.KeyCodes.Values)
                        {
                            if (keyCode.KeyCodeASCII == ascii)
                            {
                                ScannerObject.ADFParameterCat.Prefix = keyCode;
                                keyCodeFound = true;
                                break;
                            }
                        }

                        if (keyCodeFound) break;
                    }

                    // The flag is reset here so the suffix search below starts as not found.
                    keyCodeFound = false;
                }

                if (isSuffixSupported)
                {
                    try
                    {
                        // Same decoding as the prefix, reading the "98"/"104" pair.
                        ascii = (int.Parse(ScannerObject.RawParameterDictionary["98"].CurrentValue.Value.Trim().Substring(3, 1))
                            * 1000)
                            + Convert.ToInt32(ScannerObject.RawParameterDictionary["104"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                    }
                    catch (Exception)
                    {
                        ascii = 7013;
                    }

                    foreach (ADFKeyCodeGroup group in ScannerObject.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode keyCode in group.KeyCodes.Values)
                        {
                            if (keyCode.KeyCodeASCII == ascii)
                            {
                                // The matched key code replaces Suffix1. With no match, Suffix1 is
                                // left unchanged.
                                ScannerObject.ADFParameterCat.Suffix1 = keyCode;
                                keyCodeFound = true;
                                break;
                            }
                        }

                        if (keyCodeFound) break;
                    }

                    keyCodeFound = false;
                }

                // Suffix 2 is read back only when SupportSuffix2 is set, matching the condition on
                // the write side.
                if (isSuffix2Supported && ScannerObject.ADFParameterCat.SupportSuffix2)
                {
                    try
                    {
                        // Same decoding and fallback, reading the "100"/"106" pair.
                        ascii = (int.Parse(ScannerObject.RawParameterDictionary["100"].CurrentValue.Value.Trim().Substring(3, 1))
                            * 1000)
                            + Convert.ToInt32(ScannerObject.RawParameterDictionary["106"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                    }
                    catch (Exception)
                    {
                        ascii = 7013;
                    }

                    foreach (ADFKeyCodeGroup group in ScannerObject.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode keyCode in group.KeyCodes.Values)
                        {
                            if (keyCode.KeyCodeASCII == ascii)
                            {
                                ScannerObject.ADFParameterCat.Suffix2 = keyCode;
                                keyCodeFound = true;
                                break;
                            }
                        }

                        if (keyCodeFound) break;
                    }
                }

                #endregion Disassemble ADF Buffers
            }
            #endregion Set ADF Settings

            #region Set DL Decoder
            // DL parsing is written only for a supported, non-null category, and "646" must then
            // exist in the dictionary or the indexer throws.
            if (ScannerObject.DLParsingParameterCat != null && ScannerObject.DLParsingParameterCat.IsSupported)
            {
                string dlParsingBufferString = string.Empty;

                DLParsingCodec.DLPDomToDLPBuffer(ScannerObject.DLParsingParameterCat, out dlParsingBufferString);

                // If the codec produces no buffer, the parameter's default value is written, so
                // "646" is never set to an empty string.
                if (string.IsNullOrEmpty(dlParsingBufferString))
                {
                    dlParsingBufferString = ScannerObject.RawParameterDictionary
                    ["646"].DefaultValue.Value;
                }

                ScannerObject.RawParameterDictionary["646"].SetCurrentValue(dlParsingBufferString);
            }
            #endregion Set DL Decoder

            #region Set MDF/UDI

            // The whole MDF/UDI section depends on "834". Other IDs touched below, such as "880",
            // "881" and the rule or standard AttributeIDs, are assumed present without a check.
            if (ScannerObject.RawParameterDictionary.ContainsKey("834"))
            {
                bool anyDecodersEnabled = false;

                // MDF wins when it is supported and either its category is not default, or its
                // preferred symbol is valid while UDI is absent or default. UDI is tried only when
                // this test fails.
                if (ScannerObject.IsMDFSupported &&
                    (!ScannerObject.MDFParameterCat.IsDefault
                    || (ScannerObject.MDFParameterCat.PreferredSymbol.IsValid && ScannerObject.UdiParameterCat == null)
                    || (ScannerObject.MDFParameterCat.PreferredSymbol.IsValid && ScannerObject.UdiParameterCat != null && ScannerObject.UdiParameterCat.IsDefault)))
                {
                    // With undecodable rules present, the buffer is written only when it is not
                    // the empty marker "0x00 ". In that case anyDecodersEnabled stays false, so
                    // "834" is not cleared afterwards.
                    if (ScannerObject.MDFParameterCat.UndecodableRulesPresent)
                    {
                        string mdfBuffer = MDFCodec.MDFDomToMDFBuffer(ScannerObject.MDFParameterCat);

                        if (mdfBuffer != "0x00 ")
                        {
                            ScannerObject.RawParameterDictionary["834"].SetCurrentValue(mdfBuffer);

                            // "881" is rewritten only when it already holds _MINUS_ONE or _ONE. It
                            // then becomes "-1" if the preferred symbol is enabled and "1"
                            // otherwise. This branch leaves "880" unchanged.
                            if (ScannerObject.RawParameterDictionary["881"].CurrentValue.Value == _MINUS_ONE ||
                                ScannerObject.RawParameterDictionary["881"].CurrentValue.Value == _ONE)
                            {
                                ScannerObject.RawParameterDictionary["881"].SetCurrentValue(
                                    (ScannerObject.MDFParameterCat.PreferredSymbol.IsEnabled ?
                                        -1 : 1).ToString());
                            }
                        }
                    }
                    else if (ScannerObject.MDFParameterCat != null)
                    {
                        // Encoding happens only if some rule set is valid or the preferred symbol
                        // is enabled. Otherwise, or when the codec returns only "0x00 ", the flag
                        // is set and "834" is cleared at the end.
                        if (ScannerObject.MDFParameterCat.RuleSets.Values.Any(o => o.IsValid)
                            || ScannerObject.MDFParameterCat.PreferredSymbol.IsEnabled)
                        {
                            string mdfBuffer = MDFCodec.MDFDomToMDFBuffer(ScannerObject.MDFParameterCat);

                            if (mdfBuffer == "0x00 ")
                            {
                                anyDecodersEnabled = true;
                            }
                            else
                            {
                                ScannerObject.RawParameterDictionary["834"].SetCurrentValue(mdfBuffer);

                                // Unlike the undecodable-rules branch, this path also sets "880"
                                // to "1".
                                ScannerObject.RawParameterDictionary["880"].SetCurrentValue("1");

                                if (ScannerObject.RawParameterDictionary["881"].CurrentValue.Value == _MINUS_ONE ||
                                ScannerObject.RawParameterDictionary["881"].CurrentValue.Value == _ONE)
                                {
                                    ScannerObject.RawParameterDictionary["881"].SetCurrentValue(
                                        (ScannerObject.MDFParameterCat.PreferredSymbol.IsEnabled ?
                                        -1 : 1).ToString());
                                }

                                // Each rule set's AttributeID is written as "-1" when enabled and
                                // "1" when disabled. ToList takes a snapshot of the values before
                                // the loop starts.
                                foreach (MDFRuleSet ruleSet in ScannerObject.MDFParameterCat.RuleSets.Values.ToList())
                                {
                                    ScannerObject.RawParameterDictionary[ruleSet.AttributeID].SetCurrentValue(
                                        (ruleSet.IsEnabled ?
                                        -1 : 1).ToString());
                                }
                            }
                        }
                        else anyDecodersEnabled = true;
                    }
                    else anyDecodersEnabled = true;
                }
                else if (ScannerObject.IsUDISupported && ScannerObject.UdiParameterCat != null && !ScannerObject.UdiParameterCat.IsDefault)
                {
                    // Reached only when the MDF test failed and a non-default UDI category exists.
                    if (ScannerObject.UdiParameterCat.UndecodableRulesPresent)
                    {
                        string udiBuffer = UDICodec.UdiDomToUdiBuffer(ScannerObject.UdiParameterCat);

                        // When the codec returns only the empty marker, the existing "834" tokens
                        // are kept up to and including the first "0x00". For example, "0x05 0x01
                        // 0x00 0x07" becomes "0x05 0x01 0x00".
                        if (udiBuffer == "0x00 ")
                        {
                            udiBuffer = string.Empty;
                            foreach (string token in
                                ScannerObject.RawParameterDictionary["834"].CurrentValue.Value.Split(' ').ToList())
                            {
                                udiBuffer += token + " ";

                                if (token == "0x00")
                                    break;
                            }

                            udiBuffer = udiBuffer.Trim();
                        }

                        // The buffer written here is never cleared afterwards, because this branch
                        // does not set anyDecodersEnabled.
                        ScannerObject.RawParameterDictionary["834"].SetCurrentValue(udiBuffer);
                    }
                    else
                    {
                        string udiBuffer = UDICodec.UdiDomToUdiBuffer(ScannerObject.UdiParameterCat);

                        // An empty-marker result sets the flag, so "834" is cleared to "0x00 "
                        // below.
                        if (udiBuffer == "0x00 ")
                        {
                            anyDecodersEnabled = true;
                        }
                        else
                        {
                            ScannerObject.RawParameterDictionary["834"].SetCurrentValue(udiBuffer);

                            ScannerObject.RawParameterDictionary["880"].SetCurrentValue("1");

                            foreach (UDIStandard standard in ScannerObject.UdiParameterCat.ParsingStandards.Values)
                            {
                                // UDI standards are written as "1" when enabled and "-1" when
                                // disabled. This is the reverse sign of the MDF rule-set loop
                                // above.
                                ScannerObject.RawParameterDictionary[standard.AttributeID].SetCurrentValue(
                                    (standard.IsEnabled ?
                                    1 : -1).ToString());
                            }
                        }
                    }
                }
                else
                {
                    anyDecodersEnabled = true;
                }

                // The flag is true when the chosen path found nothing to encode, the codec
                // returned only "0x00 ", or neither MDF nor UDI applied. In those cases "834" is
                // reset to "0x00 ".
                if (anyDecodersEnabled)
                {
                    ScannerObject.RawParameterDictionary["834"].SetCurrentValue("0x00 ");
                }
            }

            #endregion Set MDF/UDI
        }

        /// <summary>
        /// Judges an RSM scanner against the configuration's plugin. A model outside the supported
        /// list is not upgradable, and otherwise the plugin versions are compared with the type's
        /// &gt;= operator.
        /// </summary>
        public GlobalEnumerations.ConfigurationCompatibilities RSMScannerCompatibility(RSMScanner rsmScanner, Scanner ScannerObject)
        {
            // The plugin's model list is copied, so the AddRange below does not change the plugin
            // itself.
            List<string> ModelsSupported = new List<string>(ScannerObject.Plugin.Models);

            // When the scanner's latest plugin has the same family and name, its models also count
            // as supported.
            if (ScannerObject.Plugin.Family == rsmScanner.LatestPlugIn.Family &&
                ScannerObject.Plugin.Name == rsmScanner.LatestPlugIn.Name)
            {
                ModelsSupported.AddRange(rsmScanner.LatestPlugIn.Models);
            }

            // The trimmed primary model must be supported. If a secondary model exists, it must be
            // supported too, or the result is Different_Will_be_Uploaded.
            if (ModelsSupported.Contains(rsmScanner.Model.Trim()))
            {
                if (string.IsNullOrEmpty(rsmScanner.SecondaryModel))
                {
                    if (rsmScanner.PlugIn >= ScannerObject.Plugin)
                        return GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded;
                    else
                        return GlobalEnumerations.ConfigurationCompatibilities.Different_Will_be_Uploaded;
                }
                else
                {
                    if (ModelsSupported.Contains(rsmScanner.SecondaryModel.Trim()))
                    {
                        if (rsmScanner.PlugIn >= ScannerObject.Plugin)
                            return GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded;
                        else
                            return GlobalEnumerations.ConfigurationCompatibilities.Different_Will_be_Uploaded;
                    }
                    else
                        return GlobalEnumerations.ConfigurationCompatibilities.Different_Will_be_Uploaded;
                }
            }
            else
                return GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable;
        }

        /// <summary>
        /// Only plugins whose firmware is downloadable through an upgrade configuration barcode, in
        /// either of the two listed modes, can be matched. Every other capability returns
        /// Different_Primary_Model_not_Upgradable.
        /// </summary>
        public GlobalEnumerations.ConfigurationCompatibilities RSMScannerCompatibility(RSMScanner rsmScanner,
            ScannerPlugInVersion ScannerPluginVersionObject)
        {
            if (ScannerPluginVersionObject.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.UsingUpgradeConfigurationBarcode
                || ScannerPluginVersionObject.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.UsingUpgradeConfigurationBarcodeInApplicationMode)
            {
                // A match on the trimmed model leads to a version comparison.
                if (ScannerPluginVersionObject.Models.Contains(rsmScanner.Model.Trim()))
                {
                    if (rsmScanner.PlugIn >= ScannerPluginVersionObject)
                        return GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded;
                    else
                        return GlobalEnumerations.ConfigurationCompatibilities.Different_Will_be_Uploaded;
                }
                else if (ScannerPluginVersionObject.Models.Contains(rsmScanner.Model))
                {
                    return GlobalEnumerations.ConfigurationCompatibilities.Different_Will_be_Uploaded;
                }
                else
                    return GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable;
            }
            else
                return GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable;
        }

        /// <summary>
        /// Saves the scanner configuration
        /// </summary>
        /// <param name="objScanner">The obj scanner.</param>
        /// <returns>Ok or Cancel result</returns>
        public string SaveScannerConfiguration(Scanner objScanner)
        {
            // Forwards with the ADSTECH_CONFIGURATION protocol.
            return SaveScannerConfiguration(objScanner,
                GlobalEnumerations.EConfigurationProtocols.ADSTECH_CONFIGURATION);
        }

        /// <summary>
        /// Saves the scanner configuration to File.
        /// </summary>
        /// <param name="objScanner">The scanner.</param>
        /// <param name="filePath">The scanner configuration file path.</param>
        /// <returns>
        /// Returns success if save is successful
        /// </returns>
        public GlobalEnumerations.IOReturnCodes SaveScannerConfiguration(
            Scanner objScanner, string filePath)
        {
            // Forwards with the ADSTECH_XML protocol to the overload that writes to filePath.
            return SaveScannerConfiguration(objScanner, filePath,
                GlobalEnumerations.EConfigurationProtocols.ADSTECH_XML);
        }

        /// <summary>
        /// Removes every group except "IMAGING" from the scanner object itself before saving, so
        /// the caller's object stays pruned afterwards. Without an "IMAGING" group, all groups are
        /// kept and saved.
        /// </summary>
        public string SaveScannerConfigurationImageSettings(Scanner ScannerObject)
        {
            if (ScannerObject.RawParameterGroups.ContainsKey("IMAGING"))
            {
                RawParameterGroup imaging = ScannerObject.RawParameterGroups["IMAGING"];
                ScannerObject.RawParameterGroups.Clear();
                ScannerObject.RawParameterGroups.Add("IMAGING", imaging);
            }

            return SaveScannerConfiguration(ScannerObject,
                GlobalEnumerations.EConfigurationProtocols.ADSTECH_CONFIGURATION);
        }

        /// <summary>
        /// Forwards with the SPCI_CONFIGURATION protocol.
        /// </summary>
        public string SaveSPCIScannerConfiguration(Scanner ScannerObject)
        {
            return SaveScannerConfiguration(ScannerObject,
                GlobalEnumerations.EConfigurationProtocols.SPCI_CONFIGURATION);
        }

        /// <summary>
        /// Compares SPCI firmware strings. The first five characters must match, and characters
        /// five to seven then act as a version compared as strings.
        /// </summary>
        public GlobalEnumerations.ConfigurationCompatibilities SPCIScannerCompatibility(SPCIScanner spciScanner, Scanner ScannerObject)
        {
            // The scanner's firmware must be at least eight characters long after trimming, or the
            // result is Different_Primary_Model_not_Upgradable.
            if (spciScanner.Firmware.Trim().Length >= 8)
            {
                string pluginFirmware = ScannerObject.Plugin.Firmware;

                // The plugin string to compare against is the first of Firmware, CombinedFirmware
                // and then each firmware component that starts with the scanner's five-character
                // prefix. If none does, Firmware stays selected and the prefix check below fails.
                if (ScannerObject.Plugin.Firmware.StartsWith(
                    spciScanner.Firmware.Substring(0, 5)))
                {
                    pluginFirmware = ScannerObject.Plugin.Firmware;
                }
                else if (ScannerObject.Plugin.CombinedFirmware.StartsWith(
                    spciScanner.Firmware.Substring(0, 5)))
                {
                    pluginFirmware = ScannerObject.Plugin.CombinedFirmware;
                }
                else
                {
                    foreach (string component in ScannerObject.Plugin.FirmwareComponents.Values)
                    {
                        if (component.StartsWith(
                            spciScanner.Firmware.Substring(0, 5)))
                        {
                            pluginFirmware = component;
                            break;
                        }
                    }
                }


                // The selected plugin firmware must be at least eight characters long, or
                // Substring throws.
                if (spciScanner.Firmware.Substring(0, 5) == pluginFirmware.Substring(0, 5))
                {
                    // "***" in the version slot accepts any scanner version.
                    if (pluginFirmware.Substring(5, 3) == "***")
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded;
                    }
                    else
                    {
                        // Uses string.Compare, which is culture-sensitive. For example, scanner
                        // "012" against plugin "010" compares as greater, so the result is
                        // Same_Will_be_Uploaded.
                        if (string.Compare(spciScanner.Firmware.Substring(5, 3), pluginFirmware.Substring(5, 3)) >= 0)
                        {
                            return GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded;
                        }
                        else
                        {
                            return GlobalEnumerations.ConfigurationCompatibilities.Different_Will_be_Uploaded;
                        }
                    }
                }
                else
                {
                    return GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable;
                }
            }
            else
            {

                return GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable;
            }
        }
        
        /// <summary>
        /// Applies the same "IMAGING"-only pruning as SaveScannerConfigurationImageSettings, but
        /// without saving.
        /// </summary>
        public void GetImageSettingsOnly(Scanner scanner)
        {
            if (scanner.RawParameterGroups.ContainsKey("IMAGING"))
            {
                RawParameterGroup imaging = scanner.RawParameterGroups["IMAGING"];
                scanner.RawParameterGroups.Clear();
                scanner.RawParameterGroups.Add("IMAGING", imaging);
            }
        }

        /// <summary>
        /// Appends the parameter to Config.
        /// </summary>
        private void AppendParameterToConfig(XmlDocument doc,
            XmlElement attrib_list, Parameter parameterItem, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            //Should not create backup profile with Hardware type related parameters
            if (Resources.ParameterModifier.IsExcluded(parameterItem.ID, saveMode))
            {
                // Parameters excluded by ParameterModifier for this save mode produce no element.
                return;
            }

            // Bug Fix #30113
            // parameter with empty current value will throw erorr upon uploading from the backup profile
            if (parameterItem.ValueType == "A" &&
                parameterItem.CurrentValue.Value.Trim() == string.Empty)
            {
                // A parameter with ValueType "A" and a blank value is skipped entirely.
                return;
            }

            //CR #70751 - Overscan config issue.
            if (parameterItem.ID == "135" &&
                parameterItem.CurrentValue.Value.StartsWith("0x00"))
            {
                // When "135" starts with "0x00", the Parameter's own current value is replaced
                // with a fixed buffer. This happens before the permission check, so the change
                // stays on the object even if no element is written.
                parameterItem.CurrentValue.Value = "0x01 0x00 0x58 0x55 0x41 0x00 0x0c 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00";
            }
            //Preserve Read/Write configuration properties only
            if (parameterItem.Permission == "R W P")
            {
                // Only parameters with permission "R W P" are written, each as an attribute
                // element holding id, datatype and value children.
                XmlElement attribute = doc.CreateElement("attribute");

                XmlElement parameterId = doc.CreateElement("id");
                parameterId.InnerText = parameterItem.ID;

                XmlElement dataType = doc.CreateElement("datatype");
                // ParameterModifier may remap the data type for this save mode. The branches below
                // test this remapped text as well as ValueType.
                dataType.InnerText = Resources.ParameterModifier.ModValue(parameterItem.ID,
                    "datatype", parameterItem.ValueType, saveMode);

                XmlElement parameterValue = doc.CreateElement("value");

                // String values are handled here. The later F, B/A and non-S branches all skip
                // ValueType "S", so whatever is set here is what gets written.
                if (parameterItem.ValueType == "S")
                {
                    if (parameterItem.ID == "616")
                    {
                        parameterValue.InnerText = parameterItem.CurrentValue.Value;
                    }
                    else if (parameterItem.ParaValues.ContainsKey("999"))
                    {
                        // ParaValues "999" holds a regex pattern, matched case-insensitively, that
                        // is probed with sample strings.
                        Regex regexToMatch = new Regex(parameterItem.ParaValues["999"].Value,
                            RegexOptions.IgnoreCase);

                        // The samples are spaces, digits and letters at lengths one to three,
                        // tried in that order, and the first one the pattern matches is kept. If
                        // none match, the value element is left empty.
                        string[] fixedLenStrings = new string[] { " ", "1", "a",
                            "  ","11","aa",
                            "   ","111","aaa"};

                        string validString = "";

                        foreach (string sample in fixedLenStrings)
                        {
                            if (regexToMatch.IsMatch(sample))
                            {
                                validString = sample;
                                break;
                            }
                        }

                        if (validString != "")
                        {
                            // The sample grows by repeating its first character until the pattern
                            // stops matching, or until 1000 characters have been added.
                            for (int i = 0; i < 1000; i++)
                            {
                                validString += validString.Substring(0, 1);
                                if (!regexToMatch.IsMatch(validString))
                                    break;
                            }

                            int charLen = 0;

                            try
                            {
                                // Reads a length from a single {} quantifier and takes the number
                                // after the comma if there is one. For example, "^[a-z]{1,32}$"
                                // becomes "{1,32}$", startPos is 3, and the substring is "32".
                                // "{8}" gives "8". Any failure leaves charLen at 0.
                                string lenStr = parameterItem.ParaValues["999"].Value;

                                if (lenStr.IndexOf("{") == lenStr.LastIndexOf("{") &&
                                    lenStr.Contains("}"))
                                {
                                    lenStr = lenStr.Substring(lenStr.LastIndexOf("{"));

                                    int startPos = lenStr.Contains(",") ?
                                        lenStr.IndexOf(",") + 1 : 1;

                                    lenStr = lenStr.Substring(startPos, lenStr.IndexOf("}") - startPos);
                                    int.TryParse(lenStr, out charLen);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // Both outcomes copy the current value unchanged.
                            if (charLen != 0)
                            {
                                parameterValue.InnerText = parameterItem.CurrentValue.Value;
                            }
                            else
                            {
                                parameterValue.InnerText = parameterItem.CurrentValue.Value;
                            }
                        }
                    }
                    else
                    {
                        parameterValue.InnerText = parameterItem.CurrentValue.Value;
                    }
                }

                // Flag values are written as "True" only for "1". Every other value, including
                // blank, is written as "False".
                if (parameterItem.ValueType == "F")
                {
                    parameterValue.InnerText = ((parameterItem.CurrentValue.Value == "1") ?
                        "True" : "False");
                }
                else if (dataType.InnerText == "B" &&
                    parameterItem.ValueType == "A")
                {
                    // The hex bytes are joined and parsed as a single number. For example, "0x01
                    // 0x2c" becomes "012c", which is 300. A result beyond int range throws.
                    int value = int.Parse(parameterItem.CurrentValue.Value.Replace("0x", "").Replace(" ", ""),
                        NumberStyles.HexNumber);

                    parameterValue.InnerText = value.ToString();
                }
                else if (parameterItem.ValueType != "S")
                {
                    parameterValue.InnerText = parameterItem.CurrentValue.Value;

                    // A value equal to _MINUS_ONE with datatype "W" is written as 65535.
                    if (parameterItem.CurrentValue.Value.Trim() == _MINUS_ONE &&
                        dataType.InnerText == "W")
                    {
                        parameterValue.InnerText = ushort.MaxValue.ToString();
                    }
                }

                // The children are appended in the order id, datatype, value, and the element is
                // then added to attrib_list.
                attribute.AppendChild(parameterId);
                attribute.AppendChild(dataType);
                attribute.AppendChild(parameterValue);

                attrib_list.AppendChild(attribute);
            }
        }
        #endregion
    }
}
