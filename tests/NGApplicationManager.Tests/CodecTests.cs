/*
 * Tests the configuration file round trip and the buffer codecs through the ApplicationManager
 * taken from TestEnvironment. Most tests build a fresh scanner from the imported plug-in and
 * change a few parameters or rule categories. They then save the file under the test root and
 * reopen or re-encode it, and compare values by parameter ID. The helpers build paths, save with a
 * success check, rewrite and re-sign saved files, and read the attribute IDs a file holds. The MDF
 * and UDI tests call RefreshScannerHexBuffers on both scanners before comparing buffer 834, so
 * both sides are encoded from their current categories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGValidator;
using Xunit;

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// Configuration files and the codecs, on configurations built from Data/Codecs/DS3678.scnplg
    /// (cables, DLP, MDF, UDI and an IMAGING group).
    /// </summary>
    public class CodecTests
    {
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static Scanner NewScanner()
        {
            // Each call imports the plug-in again and builds a new scanner, so tests that need
            // independent scanners call this more than once instead of sharing one.
            return Manager.GetScanner(TestEnvironment.ImportPlugin("../Codecs/DS3678.scnplg"));
        }

        private static string FilePath(string name)
        {
            // CreateDirectory does nothing when the folder already exists, so running it on every
            // path request keeps saves from failing on a missing folder.
            Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "Codecs"));
            return Path.Combine(TestEnvironment.Root, "Codecs", name);
        }

        private static string Save(Scanner scanner, string name)
        {
            string path = FilePath(name);
            // Asserting the return code here stops the test at a failed save, instead of letting
            // it fail later when a missing or stale file is reopened.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.SaveScannerConfiguration(scanner, path));
            return path;
        }

        /// <summary>A saved file as another program would have written it: changed, then signed again.</summary>
        private static string Rewrite(string path, string name, string text, string replacement)
        {
            string content = File.ReadAllText(path);
            string target = FilePath(name);
            // Everything from the last "\r\n<!--" onward is dropped before the replacement.
            // Re-signing then lets the changed copy pass the file check, so tests see the effect
            // of the edited content and not a corrupt state. Without the marker, LastIndexOf gives
            // -1 and Substring throws. Replace changes every occurrence, and when text is absent
            // the copy differs only by being signed again.
            File.WriteAllText(target, content.Substring(0, content.LastIndexOf("\r\n<!--")).Replace(text, replacement));
            Validator.AddSelfHash(target);
            return target;
        }

        private static List<string> SavedIDs(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            // The XPath matches id elements under any attrib_list/attribute and keeps document
            // order, so tests can check whether an ID was actually written to the file.
            return document.SelectNodes("//attrib_list/attribute/id").Cast<XmlNode>().Select(o => o.InnerText).ToList();
        }

        private static string Value(Scanner scanner, string id)
        {
            // Tests compare these raw strings exactly, so "5" and "05" would count as different
            // values.
            return scanner.RawParameterDictionary[id].CurrentValue.Value;
        }

        [Fact]
        public void SavedConfigurationIsValidAndReopensWithItsNameVersionNotesModelAndValues()
        {
            Scanner scanner = NewScanner();
            scanner.ConfigName = "Counter";
            scanner.ConfigFileVersion = "3";
            scanner.Notes = "For the shop";
            scanner.RawParameterDictionary["669"].SetCurrentValue("5");
            scanner.RawParameterDictionary["8"].SetCurrentValue("0");
            // 1755 is not read back directly; its effect is checked through the decode image codes
            // of the reopened scanner.
            scanner.RawParameterDictionary["1755"].SetCurrentValue("0x00 0x01 0x00 0x03");
            string path = Save(scanner, "counter.scncfg");

            Scanner reopened = Manager.GetScanner(path);

            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.IsValidFile(path, GlobalEnumerations.FileTypes.CONFIG));
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.OK, reopened.State);
            // The model comes from the plug-in and is not set above, and ConfigFileName is
            // expected to be the path the scanner was opened from.
            Assert.Equal(new[] { "Counter", "3", "For the shop", "DS3678-SR3U4212ZZR", path },
                new[] { reopened.ConfigName, reopened.ConfigFileVersion, reopened.Notes, reopened.Model, reopened.ConfigFileName });
            Assert.Equal(new[] { "5", "0" }, new[] { Value(reopened, "669"), Value(reopened, "8") });
            // The selected codes are compared in sequence, so the order the reopened configuration
            // yields is part of what is tested.
            Assert.Equal(new[] { "Code 128", "QR Code" }, reopened.DecodeImageConfiguration.SelectedDecodeImageCodes.Select(o => o.BarcodeType));
        }

        [Fact]
        public void ChangedFileIsInvalidAndOpensCorrupt()
        {
            string path = Save(NewScanner(), "changed.scncfg");
            byte[] content = File.ReadAllBytes(path);
            // XOR with 1 flips the lowest bit of the middle byte; in a 1001-byte file, byte 500
            // changes. That single bit is enough for every check below to fail. A corrupt file
            // also yields no MDF incompatibility data.
            content[content.Length / 2] ^= 1;
            File.WriteAllBytes(path, content);

            Assert.Equal(GlobalEnumerations.IOReturnCodes.InvalidData, Manager.IsValidFile(path, GlobalEnumerations.FileTypes.CONFIG));
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.FileCorrupt, Manager.GetScanner(path).State);
            Assert.Empty(Manager.GetIncompatibleMDFData(path));
        }

        [Fact]
        public void OtherVersionMissingPlugInAndBadCableBufferAreRefused()
        {
            string path = Save(NewScanner(), "refused.scncfg");
            // Each rewrite starts from the same valid saved file and writes a separate copy, so
            // every copy carries one kind of edit.
            string otherVersion = Rewrite(path, "version.scncfg", "<scannerconfig version=\"1.1\"", "<scannerconfig version=\"9.9\"");
            string otherPlugin = Rewrite(path, "plugin.scncfg", "DS3678-", "DS3999-");
            string badCables = Rewrite(path, "cables.scncfg", "<value>0x01 0x00 0x00</value>", "<value>0x01 0x00 0x55</value>");

            // The third argument decides how the unknown version is treated: true gives
            // BBCFileVersionIncompatible, and false opens the same file as OK.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.BBCFileVersionIncompatible, Manager.GetScanner(otherVersion, false, true).State);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.OK, Manager.GetScanner(otherVersion, false, false).State);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.UnknownScanner, Manager.GetScanner(otherPlugin).State);
            // The altered cable bytes give ReadDataError and not FileCorrupt, because the copy was
            // signed again after the edit.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.ReadDataError, Manager.GetScanner(badCables).State);
        }

        [Fact]
        public void StagingConfigurationOpensWithItsValues()
        {
            // Only the import's effect on the manager is needed here; the staging file names its
            // plug-in itself.
            TestEnvironment.ImportPlugin("../Codecs/DS3678.scnplg");

            Scanner scanner = Manager.GetScanner(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Codecs", "Staging.stgcfg"), false);

            Assert.Equal(GlobalEnumerations.PluginStates.AVAIL_BUT_NOT_USED, scanner.PluginState);
            Assert.Equal("Staged Counter 2", scanner.ConfigName);
            Assert.Equal(new[] { "4", "0" }, new[] { Value(scanner, "669"), Value(scanner, "8") });
        }

        [Fact]
        public void CustomConfigurationIsTheOneSavedWithCustomDefaults()
        {
            Scanner custom = NewScanner();
            // Option 100400 is the only difference between the two saved files, so the custom flag
            // and the written ID 6001 both follow from it.
            custom.ConfigOptionsDictionary["100400"].SetCurrentValue("1");
            string customPath = Save(custom, "custom.scncfg");
            string plainPath = Save(NewScanner(), "plain.scncfg");
            bool isCustom, isPlainCustom;

            // IsCustomConfiguration returns a status code and reports the flag separately through
            // its out parameter, so both are checked.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.IsCustomConfiguration(customPath, out isCustom));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.IsCustomConfiguration(plainPath, out isPlainCustom));
            Assert.True(isCustom);
            Assert.False(isPlainCustom);
            Assert.Contains("6001", SavedIDs(customPath));
        }

        [Fact]
        public void ImageSettingsKeepOnlyTheImagingGroupAlsoInTheirClone()
        {
            Scanner scanner = NewScanner();
            Scanner other = NewScanner();
            scanner.RawParameterDictionary["669"].SetCurrentValue("2");

            // The save chooses its own path and returns it. The clone is taken from scanner after
            // this save and is expected to hold only IMAGING while keeping the 2 set on 669.
            string path = Manager.SaveScannerConfigurationImageSettings(scanner);
            // GetImageSettingsOnly changes other in place, so afterwards IMAGING is its only
            // parameter group.
            Manager.GetImageSettingsOnly(other);
            Scanner clone;
            bool cloned = Manager.CloneScanner(scanner, out clone);

            Assert.Contains("669", SavedIDs(path));
            Assert.DoesNotContain("8", SavedIDs(path));
            Assert.Equal(new[] { "IMAGING" }, other.RawParameterGroups.Keys);
            Assert.True(cloned);
            Assert.Equal(new[] { "IMAGING" }, clone.RawParameterGroups.Keys);
            Assert.Equal("2", Value(clone, "669"));
        }

        [Fact]
        public void CloneHoldsTheSourceValues()
        {
            Scanner source = NewScanner();
            source.ConfigName = "Source";
            source.RawParameterDictionary["669"].SetCurrentValue("7");
            source.RawParameterDictionary["46002"].SetCurrentValue("19200");
            Scanner clone;

            Assert.True(Manager.CloneScanner(source, out clone));
            // NotSame proves a separate object was built; the values checked next show that the
            // name, 669 and 46002 were carried over.
            Assert.NotSame(source, clone);
            Assert.Equal("Source", clone.ConfigName);
            Assert.Equal(new[] { "7", "19200" }, new[] { Value(clone, "669"), Value(clone, "46002") });
        }

        [Fact]
        public void SPCIConfigurationLeavesOutWhatItsModeExcludes()
        {
            Scanner scanner = NewScanner();

            // Both saves use the same unchanged scanner, so the difference in IDs comes from the
            // save mode alone. 135 is written by the plain save but left out of the SPCI one,
            // while 669 appears in both. Each call returns the path it wrote.
            List<string> spci = SavedIDs(Manager.SaveSPCIScannerConfiguration(scanner));
            List<string> usb = SavedIDs(Manager.SaveScannerConfiguration(scanner));

            Assert.DoesNotContain("135", spci);
            Assert.Contains("669", spci);
            Assert.Contains("135", usb);
        }

        [Fact]
        public void SynapseCablesSurviveEncodeAndDecode()
        {
            Scanner scanner = NewScanner();
            Scanner target = NewScanner();
            // Only 45001 changes on the source, and the target keeps its defaults, so reading 2
            // from the target proves the value travelled through buffer 135.
            scanner.RawParameterDictionary["45001"].SetCurrentValue("2");

            target.RawParameterDictionary["135"].SetCurrentValue(Manager.EncodeSynapseBuffer(scanner));
            // DecodeSynapseBuffer reads the target's own 135 value, which is why the encoded
            // buffer is stored there first. Changing that value later makes the same call throw.
            bool decoded = Manager.DecodeSynapseBuffer(target, string.Empty);
            // FillBuffer pads the buffer to 80 bytes before AddDefaultCables sees it. The returned
            // map is keyed by cable name with a trailing NUL and lists entries as ID=value.
            Dictionary<string, List<string>> defaults = Manager.AddDefaultCables(Manager.FillBuffer(Value(target, "135")), target);

            Assert.True(decoded);
            Assert.Equal("2", Value(target, "45001"));
            Assert.Equal(new[] { "USB", "", "" }, target.ConfiguredCables.Values);
            Assert.Equal("USB", target.DefaultCables[0]);
            Assert.Equal("USB", target.RebootDefaultCable);
            Assert.Equal(new[] { "45001=2" }, defaults["USB\0"]);
            // These are the same three bytes the rewrite test puts into a saved file; decoded
            // directly, they throw BufferDecodingFailedException instead of yielding a state.
            target.RawParameterDictionary["135"].SetCurrentValue("0x01 0x00 0x55");
            Assert.Throws<BufferDecodingFailedException>(() => Manager.DecodeSynapseBuffer(target, string.Empty));
        }

        [Fact]
        public void DLParsingRulesSurviveSaveAndResetToDefaults()
        {
            Scanner scanner = NewScanner();
            DLParsingParaCat dlp = scanner.DLParsingParameterCat;
            Assert.True(dlp.IsDefault);
            dlp.Rules.Add(new DLParsingRule { RuleName = "No actions yet" });
            // One added rule has no actions and the other has two, so the saved form must carry
            // both an empty and a non-empty action list. The reopened list also shows a default
            // rule named Untitled ahead of them.
            dlp.Rules.Add(new DLParsingRule { RuleName = "Name first", Actions = { 3, 4 } });

            Scanner reopened = Manager.GetScanner(Save(scanner, "dlp.scncfg"));
            DLParsingParaCat reopenedDlp = reopened.DLParsingParameterCat;

            // 646 is checked on the original scanner after the save with no explicit refresh, and
            // its expected string ends with a space.
            Assert.Equal("0x02 0x01 0x02 0x00 0x02 0x03 0x04 0x00 ", Value(scanner, "646"));
            Assert.Equal(new[] { "Untitled", "No actions yet", "Name first" }, reopenedDlp.Rules.Select(o => o.RuleName));
            Assert.Equal(new[] { 3, 4 }, reopenedDlp.Rules[2].Actions);
            Assert.Equal(GlobalEnumerations.DataFormattingSettings.DataFormat, reopenedDlp.DLSetting);
            Manager.ResetToDefaults(reopenedDlp);
            Assert.True(reopenedDlp.IsDefault);
            Assert.Equal(new[] { 1, 2 }, reopenedDlp.Rules.Single().Actions);
            // dlp belongs to the first scanner, not the reset one. After adding a rule with twenty
            // actions and refreshing, 646 is expected to hold just four bytes with no trailing
            // space, and not an encoding of all four rules.
            dlp.Rules.Add(new DLParsingRule { Actions = Enumerable.Range(1, 20).ToList() });
            Manager.RefreshScannerHexBuffers(scanner);
            Assert.Equal("0x02 0x01 0x02 0x00", Value(scanner, "646"));
        }

        private static void AddMDFRules(Scanner scanner)
        {
            MDFParaCat mdf = scanner.MDFParameterCat;
            MDFGlobalData globalData = mdf.GlobalData;
            // The rule gets the shared global data by reference and is added by reference. It
            // selects one barcode type, length 12, one match string and two library actions that
            // are set up before they are attached.
            MDFRule rule = new MDFRule(ref globalData) { Index = 0, Name = "Code 128 first", PatternMatch = true, OutputIfMatch = 1, CodeLengthSelection = 1, StringToMatchSelection = 2, StringToMatchPosition = 3 };
            rule.SelectedBarcodes.Add(globalData.BarcodeTypes["0x03"]);
            rule.BarcodeLength.Add(12);
            rule.StringToMatch.Add("AB");
            MDFAction text = globalData.ActionLibrary.GetActionByMDFValue("0x03");
            text.CurrentStringValueList.Add("<<");
            MDFAction number = globalData.ActionLibrary.GetActionByMDFValue("0x02");
            number.CurrentValue = 5;
            rule.MDFActions.AddRange(new[] { text, number });
            mdf.RuleSets[0].AddRule(ref rule);
            MDFRule empty = new MDFRule(ref globalData);
            // This rule has no settings. Only the first rule's name comes back after saving and
            // reopening, but reading the buffer back in the FlexiScript test yields two rules.
            mdf.RuleSets[0].AddRule(ref empty);
            mdf.RuleSets[0].IsEnabled = true;
            // The non-ASCII letter in the custom name makes the reopen check also cover text
            // encoding in the saved file.
            mdf.RuleSets[0].CustomName = "Kassé";
            mdf.RuleSets[0].Prefix = "[";
            mdf.PreferredSymbol.IsEnabled = true;
            mdf.PreferredSymbol.PriorotizationTime = 400;
            mdf.PreferredSymbol.SelectedBarcodes.Add(globalData.BarcodeTypes["0x06"]);
            mdf.DecodeTimeMDF = 1.5;
            mdf.IsAllBarcodesWithInSingleFrame = true;
        }

        [Fact]
        public void MDFRuleSetsSurviveSaveAndReopen()
        {
            Scanner scanner = NewScanner();
            AddMDFRules(scanner);
            string path = Save(scanner, "mdf.scncfg");

            Scanner reopened = Manager.GetScanner(path);
            // Both scanners regenerate their hex buffers before 834 is compared, so the check is
            // between two fresh encodings and not against a stale buffer.
            Manager.RefreshScannerHexBuffers(scanner);
            Manager.RefreshScannerHexBuffers(reopened);
            MDFRuleSet ruleSet = reopened.MDFParameterCat.RuleSets[0];

            Assert.Equal(new[] { "1", "-1", "-1", "1" }, new[] { "880", "881", "882", "883" }.Select(o => Value(scanner, o)));
            Assert.StartsWith("0x4d ", Value(scanner, "834"));
            Assert.Equal(Value(scanner, "834"), Value(reopened, "834"));
            Assert.Equal(new[] { "Code 128 first" }, ruleSet.Rules.Select(o => o.Name));
            Assert.Equal(new[] { "Kassé", "[" }, new[] { ruleSet.CustomName, ruleSet.Prefix });
            Assert.Equal(new[] { "STANDARD BARCODE 25 (INTERLEAVED)" }, reopened.MDFParameterCat.PreferredSymbol.SelectedBarcodes.Select(o => o.Name));
            // Dictionary equality needs every key and value read back from the saved file to
            // match, and no extra entries.
            Assert.Equal(new Dictionary<GlobalEnumerations.IncompatibleMDFInfo, string>
            {
                { GlobalEnumerations.IncompatibleMDFInfo.PlugIn, "DS3678-STANDARD-R0020" },
                { GlobalEnumerations.IncompatibleMDFInfo.Firmware, "PAABLS00-002-R00" },
                { GlobalEnumerations.IncompatibleMDFInfo.MDFVersion, "2.00" },
                { GlobalEnumerations.IncompatibleMDFInfo.MDFEngine, "1.00" },
                { GlobalEnumerations.IncompatibleMDFInfo.MDFCode, "1.00" }
            }, Manager.GetIncompatibleMDFData(path));
        }

        private static void AddUDIStandard(Scanner scanner)
        {
            UDIParsingParaCat udi = scanner.UdiParameterCat;
            UDICommonFormats formats = udi.GlobalData.CommonFormats;
            // The field templates come from the standard with attribute ID 881. Shallow copies are
            // taken so that modifier, separator and index are set on the copies and not on the
            // shared template objects.
            List<UDIParsingField> fields = udi.GlobalData.UDIStandards.Single(o => o.AttributeID == "881").DataSet;
            UDIParsingField date = fields.Single(o => o.FieldValue == "17").ShallowCopy();
            date.FieldModifier = formats.DateFormats[1];
            date.Seperator = formats.DateSeperators[0];
            UDIParsingField pause = formats.FieldSeperators.Single(o => o.FieldValue == "PAUSE").ShallowCopy();
            pause.PauseSeperator.CurrentValue = 3;
            UDIParsingField lot = fields.Single(o => o.FieldValue == "10").ShallowCopy();
            // The fields are listed as lot, pause, date, and indexes are set afterwards: date gets
            // 0 and lot gets 2. After reopening, the order is date, pause, lot, so the indexes and
            // not the list order decide the saved order.
            udi.ParsingStandards[0].DataSet = new List<UDIParsingField> { lot, pause, date };
            lot.Index = 2;
            date.Index = 0;
            udi.ParsingStandards[0].IsEnabled = true;
            udi.SessionTimeOut = 2.5;
            udi.IncludeNumberInAI = true;
            // This value comes back as exactly one selected decimal point option, the one whose
            // value is 1.
            udi.ReplaceDecimalPointsValue = 1;
        }

        [Fact]
        public void UDIStandardsSurviveSaveAndReopen()
        {
            Scanner scanner = NewScanner();
            AddUDIStandard(scanner);

            Scanner reopened = Manager.GetScanner(Save(scanner, "udi.scncfg"));
            Manager.RefreshScannerHexBuffers(scanner);
            Manager.RefreshScannerHexBuffers(reopened);
            UDIParsingParaCat udi = reopened.UdiParameterCat;
            List<UDIParsingField> fields = udi.ParsingStandards[0].DataSet;

            Assert.Equal(new[] { "1", "-1", "-1" }, new[] { "881", "882", "883" }.Select(o => Value(scanner, o)));
            // The UDI encoding of 834 is expected to open with a different byte than the MDF
            // encoding does.
            Assert.StartsWith("0x55 ", Value(scanner, "834"));
            Assert.Equal(Value(scanner, "834"), Value(reopened, "834"));
            Assert.Equal(new[] { "17", "PAUSE", "10" }, fields.Select(o => o.FieldValue));
            Assert.Equal(new[] { "DDMMYYYY", "/" }, new[] { fields[0].FieldModifier.FieldValue, fields[0].Seperator.FieldValue });
            Assert.Equal(3, fields[1].PauseSeperator.CurrentValue);
            Assert.Equal(new[] { 1 }, udi.DecimalPointContentOptions.Where(o => o.IsSelected).Select(o => o.Value));
            Assert.Equal("GS1", udi.SelectedParsingStandard.Name);
            Assert.Equal(GlobalEnumerations.DataFormattingSettings.FormattedUDI, udi.UDISetting);
        }

        [Fact]
        public void FlexiScriptBufferReadsBackIntoItsCategoryAndKeepsWhatItCannotRead()
        {
            Scanner mdfScanner = NewScanner();
            Scanner udiScanner = NewScanner();
            AddMDFRules(mdfScanner);
            AddUDIStandard(udiScanner);
            Manager.RefreshScannerHexBuffers(mdfScanner);
            Manager.RefreshScannerHexBuffers(udiScanner);
            Scanner mdfTarget = NewScanner();
            Scanner udiTarget = NewScanner();
            Scanner foreign = NewScanner();
            // Two zero bytes are appended to the MDF buffer. After processing and a refresh, 834
            // equals the original encoding again, and the buffer still counts as unchanged.
            mdfTarget.RawParameterDictionary["834"].SetCurrentValue(Value(mdfScanner, "834") + "0x00 0x00");
            udiTarget.RawParameterDictionary["834"].SetCurrentValue(Value(udiScanner, "834"));
            // This buffer is one the categories cannot turn into rules. Processing marks it
            // changed and reports MDF rules present, yet leaves the MDF category at its defaults.
            foreign.RawParameterDictionary["834"].SetCurrentValue("0x07 0x01 0x02");

            foreach (Scanner target in new[] { mdfTarget, udiTarget, foreign })
            {
                Manager.FlexiScriptManagerInstance.Process(target);
            }

            Assert.False(Manager.FlexiScriptManagerInstance.IsFlexiScriptBufferChanged(mdfTarget));
            Assert.False(Manager.FlexiScriptManagerInstance.IsFlexiScriptBufferChanged(udiTarget));
            Assert.True(Manager.FlexiScriptManagerInstance.IsFlexiScriptBufferChanged(foreign));
            // Each target reports rules only for the category its buffer came from.
            Assert.Equal(new[] { true, false }, new[] { mdfTarget.MDFParameterCat.IsRulesPresentInHexBuffer, mdfTarget.UdiParameterCat.IsRulesPresentInHexBuffer });
            Assert.Equal(new[] { false, true }, new[] { udiTarget.MDFParameterCat.IsRulesPresentInHexBuffer, udiTarget.UdiParameterCat.IsRulesPresentInHexBuffer });
            Assert.True(foreign.MDFParameterCat.IsRulesPresentInHexBuffer);
            Assert.True(foreign.MDFParameterCat.IsDefault);
            Assert.Equal(2, mdfTarget.MDFParameterCat.RuleSets[0].Rules.Count);
            Manager.RefreshScannerHexBuffers(mdfTarget);
            Manager.RefreshScannerHexBuffers(udiTarget);
            Assert.Equal(Value(mdfScanner, "834"), Value(mdfTarget, "834"));
            Assert.Equal(Value(udiScanner, "834"), Value(udiTarget, "834"));
        }

        [Theory]
        [InlineData("PAABLS00-001-R00", "PAABLS00-002-R00", GlobalEnumerations.FirmwareCompareReturnCodes.OLDER_FIRMWARE_DETECTED)]
        [InlineData("PAABLS00-003-R00", "PAABLS00-002-R00", GlobalEnumerations.FirmwareCompareReturnCodes.NEWER_FIRMWARE_DETECTED)]
        [InlineData("paabls00-002-r00 ", "PAABLS00-002-R00", GlobalEnumerations.FirmwareCompareReturnCodes.OK)]
        [InlineData("PAABLS00-001-R00", "PAABLS00-001", GlobalEnumerations.FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT)]
        [InlineData("NBRPUAAM", "NBRPUAAP", GlobalEnumerations.FirmwareCompareReturnCodes.OLDER_FIRMWARE_DETECTED)]
        [InlineData("NBRPUAAM", "XBRPUAAM", GlobalEnumerations.FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT)]
        public void CompareFirmwareOrdersReleasesOfOneFamily(string firmware1, string firmware2, GlobalEnumerations.FirmwareCompareReturnCodes expected)
        {
            // The rows show how CompareFirmware decides. 001 against 002 is older, and 003 against
            // 002 is newer. Case and a trailing space are ignored. A version missing its last part
            // is invalid input. NBRPUAAM against NBRPUAAP is older, while a differing first letter
            // is invalid input.
            Assert.Equal(expected, Manager.CompareFirmware(firmware1, firmware2));
        }

        [Fact]
        public void BarcodeListForMDFHoldsTheTypesWithAnMDFValue()
        {
            List<BarcodeList> barcodes = Manager.GetBarcodeListForMDF();

            // The full list has three types, but the MDF list keeps two and leaves out EAN-13.
            // Both keep the same order.
            Assert.Equal(new[] { "BARCODE 128", "STANDARD BARCODE 25 (INTERLEAVED)", "EAN-13" }, Manager.BarcodeListObj.Select(o => o.Name));
            Assert.Equal(new[] { "BARCODE 128", "STANDARD BARCODE 25 (INTERLEAVED)" }, barcodes.Select(o => o.Name));
        }

        [Theory]
        [InlineData("1.1", GlobalEnumerations.IOReturnCodes.Success)]
        [InlineData("", GlobalEnumerations.IOReturnCodes.Success)]
        [InlineData("9.9", GlobalEnumerations.IOReturnCodes.VersionMismatch)]
        public void ConfigurationCompatibilityFollowsTheCompatibleVersions(string version, GlobalEnumerations.IOReturnCodes expected)
        {
            string path = FilePath("version" + version + ".scncfg");
            // The file holds only a root element and its version attribute. 1.1 and an empty
            // version pass, while 9.9 gives VersionMismatch.
            File.WriteAllText(path, "<scannerconfig version=\"" + version + "\" />");

            Assert.Equal(expected, Manager.CheckConfigurationCompatibility(path));
        }

        [Fact]
        public void FillBufferPadsToEightyBytesAndReplacesWhatIsNoBuffer()
        {
            string[] padded = Manager.FillBuffer("0x01 0x00").Split(' ');
            // One token that is not a hex byte makes FillBuffer return 80 zero bytes, so the valid
            // 0x01 before it is lost as well. In the padded case, two bytes get 78 zero bytes
            // added.
            string[] replaced = Manager.FillBuffer("0x01 zz").Split(' ');

            Assert.Equal(80, padded.Length);
            Assert.Equal(new[] { "0x01", "0x00", "0x00" }, padded.Take(3));
            Assert.Equal(80, replaced.Length);
            Assert.All(replaced, o => Assert.Equal("0x00", o));
        }

        [Fact]
        public void SynapseCodecGivesBackItsCablesAndRefusesAnotherVersion()
        {
            SynapseCodec codec = Manager.GetSynapseCodec();
            Dictionary<int, string> cables = new Dictionary<int, string> { { 45001, "1" }, { 46002, "9600" }, { 45003, "0x0d" } };

            // The version given when reading must match this one: reading the same buffer with 2.0
            // throws BufferDecodingFailedException.
            string buffer = codec.GetSynapseBuffer(cables, "1.0");
            Dictionary<string, List<string>> decoded = codec.DecodedBufferString(Manager.FillBuffer(buffer), "1.0");

            // Both sides are sorted by key, so the comparison does not depend on the order in
            // which GetCableConfiguration returns entries.
            Assert.Equal(cables.OrderBy(o => o.Key), codec.GetCableConfiguration(buffer, "1.0").OrderBy(o => o.Key));
            Assert.Equal(new[] { "USB\0", "232\0" }, decoded.Keys);
            // 45001 and 45003 decode under USB, while 46002 is missing from that list.
            Assert.Equal(new[] { "45001=1", "45003=0x0d" }, decoded["USB\0"]);
            Assert.Throws<BufferDecodingFailedException>(() => codec.GetCableConfiguration(buffer, "2.0"));
        }
    }
}
