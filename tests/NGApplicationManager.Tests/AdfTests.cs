/*
 * Tests ApplicationManager's ADF support in two groups: the rule library (naming, saving,
 * reloading, exporting, importing, and refusing corrupt or read-only files) and the parameter
 * values RefreshScannerHexBuffers writes for a scanner opened from the DS9908 plug-in. Every test
 * uses the one manager from TestEnvironment, so the installed library still holds rules saved by
 * earlier tests, and NewRule gives each rule a unique name to keep them apart. Rules are compared
 * by the enhanced buffer that Buffer renders, not as objects. The buffer tests read parameters 98,
 * 104, 235 and 392 through Value, some of them after a save-and-reopen round trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NGADFMachine;
using NGSolutionGlobals;
using Xunit;
using IO = NGSolutionGlobals.GlobalEnumerations.IOReturnCodes;

namespace NGApplicationManager.Tests
{
    public class AdfTests
    {
        /// <summary>
        /// Each access returns the shared TestEnvironment manager, so the library state and the
        /// files under TestEnvironment.Root persist from one test to the next.
        /// </summary>
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        // a new rule that sends the data, then the given key of the "Keys" group (9 = Tab, 13 = Enter)
        private static ADFRule NewRule(string name, int keyCode)
        {
            ADFRule rule = Manager.GetNewRule();
            // The GUID in "N" form is 32 hex digits with no hyphens, giving names such as "Saved
            // 3f2a…". No earlier save can hold the name, so a later DuplicateRuleName can only
            // come from this test.
            rule.Name = name + " " + Guid.NewGuid().ToString("N");
            // A fresh version 1.1 global data supplies the action library for this rule only.
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            ADFAction sendKey = globalData.ActionLibrary.GetActionByADFValue(0x47);
            sendKey.SetCurrentValue(sendKey.KeyCodeList[keyCode]);
            // The data action 0x20 is added before the key action, so the rule renders as 0x20
            // 0x47 followed by the key code, as the Tab buffer in
            // TabWithoutPrefixSuffixWritesTheTabRule expects.
            rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x20));
            rule.ADFActions.Add(sendKey);
            return rule;
        }

        /// <summary>
        /// The rule is wrapped as the only rule of rule set 0 and rendered as an ENHANCED buffer.
        /// The rendering carries the actions but not the rule's name, so two rules with different
        /// names but the same actions give equal strings.
        /// </summary>
        private static string Buffer(ADFRule rule)
        {
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            ADFRuleSet ruleSet = new ADFRuleSet(0, "0", ref globalData);
            ruleSet.Rules.Add(rule);
            return ADFRuleMachine.Instance.GetADFBuffer(new Dictionary<int, ADFRuleSet> { { 0, ruleSet } }, GlobalEnumerations.ADFBufferType.ENHANCED);
        }

        /// <summary>
        /// The installed library, keyed by int. Tests look rules up by name through Values, because
        /// the keys are not under their control.
        /// </summary>
        private static Dictionary<int, ADFRule> Library()
        {
            Dictionary<int, ADFRule> library;
            Assert.Equal(IO.Success, Manager.GetADFLibrary(out library));
            return library;
        }

        #region The rule library

        [Fact]
        public void NewRuleTakesATakenNameChanged()
        {
            ADFRule rule = Manager.GetNewRule();
            rule.Name = "Rule";
            ObservableCollection<ADFRule> rules = new ObservableCollection<ADFRule> { rule };

            // A rule straight from GetNewRule already counts as saved to the library.
            Assert.True(rule.IsSavedToLibrary);
            // A name already in the given collection comes back with " (1)" appended, while a free
            // name is returned unchanged.
            Assert.Equal("Rule (1)", Manager.GetNewADFRuleName("Rule", rules));
            Assert.Equal("Other", Manager.GetNewADFRuleName("Other", rules));
        }

        [Fact]
        public void SavedRuleIsListedAfterReloadAndItsNameIsThenTaken()
        {
            ADFRule rule = NewRule("Saved", 9);

            Assert.Equal(GlobalEnumerations.ADFReturnCodes.Success, Manager.SaveRuleToLibrary(rule));
            ADFRule loaded = Library().Values.Single(r => r.Name == rule.Name);
            // The reloaded rule must render to the same buffer as the one saved, so saving and
            // reading lose no action or key.
            Assert.Equal(Buffer(rule), Buffer(loaded));
            // Saving the same rule a second time is refused because its name is now in the
            // library.
            Assert.Equal(GlobalEnumerations.ADFReturnCodes.DuplicateRuleName, Manager.SaveRuleToLibrary(rule));

            // the library as edited replaces the installed one
            ObservableCollection<ADFRule> edited = new ObservableCollection<ADFRule>(Library().Values.Where(r => r.Name != rule.Name));
            // The library passed in replaces the installed one, so after reloading, the rule left
            // out of it is gone.
            Assert.Equal(IO.Success, Manager.SaveADFLibrary(edited));
            Assert.DoesNotContain(Library().Values, r => r.Name == rule.Name);
            // A collection holding a rule and its clone, which share one name, is refused with
            // ReadingFailed.
            Assert.Equal(IO.ReadingFailed, Manager.SaveADFLibrary(new ObservableCollection<ADFRule> { rule, rule.Clone() }));
        }

        [Fact]
        public void ExportedLibraryListsItsOwnRules()
        {
            // Another rule is installed first, so the file read back listing only the exported
            // rule shows that the export writes just the given collection and not the installed
            // library.
            Assert.Equal(GlobalEnumerations.ADFReturnCodes.Success, Manager.SaveRuleToLibrary(NewRule("Installed", 13)));
            ADFRule rule = NewRule("Exported", 9);
            string path = Path.Combine(TestEnvironment.Root, rule.Name + ".adflib");

            Assert.Equal(IO.Success, Manager.ExportADFLibrary(new ObservableCollection<ADFRule> { rule }, path));
            Dictionary<int, ADFRule> library;
            // With a path, GetADFLibrary reads that file instead of the installed library.
            Assert.Equal(IO.Success, Manager.GetADFLibrary(out library, path));
            Assert.Equal(rule.Name, library.Values.Single().Name);
        }

        [Theory]
        [InlineData(false, 9)]
        [InlineData(true, 13)]
        public void ImportedRuleIsListedAndReplacesItsNamesakeOnlyWhenOverwriting(bool overwrite, int expectedKey)
        {
            ADFRule rule = NewRule("Imported", 9);
            string path = Path.Combine(TestEnvironment.Root, rule.Name + ".adf");
            Assert.Equal(IO.Success, Manager.ExportADFRule(rule, path));
            Assert.Equal(IO.Success, Manager.IsValidFile(path, GlobalEnumerations.FileTypes.ADFFile));

            Dictionary<int, ADFRule> imported;
            // Importing a name not yet installed adds it whatever the overwrite flag is.
            Assert.Equal(IO.Success, Manager.ImportADFRule(path, overwrite, out imported));
            Assert.Contains(imported.Values, r => r.Name == rule.Name);

            // Same name, different key: the second export sends Enter (13) where the first sent
            // Tab (9).
            ADFRule changed = NewRule("Imported", 13);
            changed.Name = rule.Name;
            File.Delete(path);
            Assert.Equal(IO.Success, Manager.ExportADFRule(changed, path));
            Assert.Equal(IO.Success, Manager.ImportADFRule(path, overwrite, out imported));
            ADFRule installed = Library().Values.Single(r => r.Name == rule.Name);
            // With overwrite false, the installed rule keeps Tab (case 9); with true, it becomes
            // Enter (case 13). The comparison is by buffer because the expected rule carries a
            // different name.
            Assert.Equal(Buffer(NewRule("Expected", expectedKey)), Buffer(installed));
        }

        [Fact]
        public void CorruptLibraryIsInvalidDataAndCannotBeImported()
        {
            string path = Path.Combine(TestEnvironment.Root, "corrupt.adflib");
            // The file is well-formed XML, but the action bytes of its rule make it invalid data.
            File.WriteAllText(path, "<adf-library><rule name=\"Broken\" version=\"1.1\">0x20 0x99</rule></adf-library>");

            Dictionary<int, ADFRule> library;
            Assert.Equal(IO.InvalidData, Manager.GetADFLibrary(out library, path));
            // The same file is rejected by import with a different code than the one the library
            // read gives.
            Assert.Equal(IO.ReadingFailed, Manager.ImportADFRule(path, true, out library));
        }

        [Fact]
        public void ExportToAReadOnlyFileIsRefused()
        {
            string path = Path.Combine(TestEnvironment.Root, "readonly.adf");
            File.WriteAllText(path, "kept");
            File.SetAttributes(path, FileAttributes.ReadOnly);
            try
            {
                // Both exports return READONLY, and the file keeps its text, so nothing was
                // written.
                Assert.Equal(IO.READONLY, Manager.ExportADFRule(NewRule("ReadOnly", 9), path));
                Assert.Equal(IO.READONLY, Manager.ExportADFLibrary(new ObservableCollection<ADFRule>(), path));
                Assert.Equal("kept", File.ReadAllText(path));
            }
            finally
            {
                // The attribute is cleared even when an assertion fails, because a read-only file
                // cannot be deleted or rewritten by File.Delete or File.WriteAllText.
                File.SetAttributes(path, FileAttributes.Normal);
            }
        }

        #endregion

        #region ADF buffers (RefreshScannerHexBuffers)

        // DS9908: parameters 392, 235, 98/104, 99/105, 100/106; ADF 1.1, buffer 16 bytes, 6 action bytes a rule, prefix/suffix required
        private static Scanner AdfScanner()
        {
            // The scanner is opened from the DS9908 plug-in that TestEnvironment imports, whose
            // parameters the region's opening comment lists.
            return Manager.GetScanner(TestEnvironment.ImportPlugin("../ADF/DS9908.scnplg"));
        }

        private static string Value(Scanner scanner, string id)
        {
            // The current value string of a raw parameter, looked up by its id, for example "392"
            // for the ADF buffer.
            return scanner.RawParameterDictionary[id].CurrentValue.Value;
        }

        [Fact]
        public void TabWithPrefixSuffixSetsSuffix1ToTab()
        {
            Scanner scanner = AdfScanner();
            // Only when prefix/suffix is required does the Tab setting go to the suffix parameters
            // rather than to a rule.
            Assert.True(scanner.ADFParameterCat.IsPrefixSuffixRequired);

            scanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.Tab;
            Manager.RefreshScannerHexBuffers(scanner);

            // Parameter 104 gets Tab's code 0x09, 235 gets 1, and buffer 392 holds no rule, only
            // "0x00 ".
            Assert.Equal(new[] { "0x07", "0x09", "1", "0x00 " }, new[] { "98", "104", "235", "392" }.Select(id => Value(scanner, id)));
            // Suffix1 must be the very key-code object of the "Keys" group, not an equal copy.
            Assert.Same(scanner.ADFParameterCat.GlobalData.KeyCodeGroups["Keys"].KeyCodes["Tab"], scanner.ADFParameterCat.Suffix1);
        }

        [Fact]
        public void TabWithoutPrefixSuffixWritesTheTabRule()
        {
            Scanner scanner = AdfScanner();
            // With prefix/suffix turned off, the same Tab setting has to be expressed as an ADF
            // rule.
            scanner.ADFParameterCat.IsPrefixSuffixRequired = false;

            scanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.Tab;
            Manager.RefreshScannerHexBuffers(scanner);

            // The buffer holds the rule's actions 0x20 0x47 with Tab's code 0x09, and 235 drops to
            // 0.
            Assert.Equal("0x04 0x00 0x20 0x47 0x09 0x00 ", Value(scanner, "392"));
            Assert.Equal("0", Value(scanner, "235"));
            ADFRule rule = scanner.ADFParameterCat.RuleSets[0].Rules.Single();
            Assert.Equal("Append a Tab", rule.Name);
            // The generated rule is the same data-then-key pair that NewRule builds for key 9.
            Assert.Equal(new[] { 0x20, 0x47 }, rule.ADFActions.Select(a => a.ADFValue));
        }

        [Fact]
        public void RuleSetsAreWrittenWithTheValidRulesThatFitAndReadBack()
        {
            Scanner scanner = AdfScanner();
            ADFParaCat adf = scanner.ADFParameterCat;
            ADFGlobalData globalData = adf.GlobalData;
            ADFRuleSet second = new ADFRuleSet(1, "Second", ref globalData);
            adf.RuleSets.Add(1, second);
            // Seven action bytes, one more than the six a rule may hold on this scanner.
            adf.RuleSets[0].Rules.Add(Rule(globalData, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20));
            adf.RuleSets[0].Rules.Add(Rule(globalData, 0x20, 0x47, 9));
            second.Rules.Add(Rule(globalData, 0x41, '#', 0x20));
            // A rule with no actions at all.
            second.Rules.Add(Rule(globalData));
            second.Rules.Add(Rule(globalData, 0x41, '#', 0x41, '#', 0x41, '#'));
            adf.MemoryRefresh();

            adf.ADFSetting = GlobalEnumerations.DataFormattingSettings.Advanced;
            Manager.RefreshScannerHexBuffers(scanner);

            // left out: the rule of 7 action bytes, the empty one, and the last, past the 16 bytes
            string buffer = Value(scanner, "392");
            Assert.Equal("0x04 0x00 0x20 0x47 0x09 0x04 0x01 0x41 0x23 0x20 0x00 ", buffer);
            // The written buffer must parse back into rule sets 0 and 1 and render to the
            // identical string.
            Dictionary<int, ADFRuleSet> read = ADFRuleMachine.Instance.GetADFRuleSets(buffer, ref globalData);
            Assert.Equal(new[] { 0, 1 }, read.Keys);
            Assert.Equal(buffer, ADFRuleMachine.Instance.GetADFBuffer(read, GlobalEnumerations.ADFBufferType.ENHANCED));
        }

        private static Scanner SaveAndReopen(Scanner scanner)
        {
            // A GUID file name keeps each reopen from reading a configuration saved by another
            // test.
            string path = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".scncfg");
            Assert.Equal(IO.Success, Manager.SaveScannerConfiguration(scanner, path));
            return Manager.GetScanner(path);
        }

        [Fact]
        public void RuleSetsAndTheirNamesSurviveSaveAndReopen()
        {
            Scanner scanner = AdfScanner();
            ADFGlobalData globalData = scanner.ADFParameterCat.GlobalData;
            ADFRule rule = Rule(globalData, 0x20, 0x71);
            rule.Name = "Data, then suffix 1";
            scanner.ADFParameterCat.RuleSets[0].Rules.Add(rule);
            scanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.Advanced;

            ADFParaCat reopened = SaveAndReopen(scanner).ADFParameterCat;

            // The setting is written as Advanced but read back as the ADF_ADVANCED member.
            Assert.Equal(GlobalEnumerations.DataFormattingSettings.ADF_ADVANCED, reopened.ADFSetting);
            ADFRule read = reopened.RuleSets[0].Rules.Single();
            Assert.Equal(rule.Name, read.Name);
            // "send suffix 1" becomes the key parameters 98/104 hold: Enter
            Assert.Equal(new[] { 0x20, 0x47 }, read.ADFActions.Select(a => a.ADFValue));
            Assert.Equal(7013, read.ADFActions[1].KeyCodeList[13].KeyCodeASCII);
        }

        [Fact]
        public void PrefixSuffixFormatSurvivesSaveAndReopen()
        {
            Scanner scanner = AdfScanner();
            scanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.Suffix;
            scanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.DisablePrefixAndSuffix1;

            // saving writes 235 = 5; reading it gives the same format back, so saving again keeps it
            Scanner reopened = SaveAndReopen(scanner);
            Manager.RefreshScannerHexBuffers(reopened);

            Assert.Equal(GlobalEnumerations.DataFormattingSettings.Suffix, reopened.ADFParameterCat.ADFSetting);
            Assert.Equal("5", Value(reopened, "235"));
        }

        [Theory]
        [InlineData("1.0", "PREFIX-SUFFIX", 0x73, true)]
        [InlineData("1.0", "PREFIX-SUFFIX", 0x74, false)]
        [InlineData("1.1", "OTHER", 0x71, false)]
        public void ActionsFollowTheAdfVersionAndTheScannersCapabilities(string version, string capability, int adfValue, bool offered)
        {
            // The capability list decides which actions the library offers alongside the version.
            // A buffer with one rule holding one action is then parsed.
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF(version, new List<string> { capability }, 50, 50, 200);
            string buffer = "0x02 0x00 0x" + adfValue.ToString("X2") + " 0x00 ";

            // Record.Exception returns null when the parse throws nothing, so offered is true
            // exactly when the action byte is accepted. The 1.1 case refuses 0x71 under the OTHER
            // capability, which RuleSetsAndTheirNamesSurviveSaveAndReopen accepts with the
            // DS9908's capabilities.
            Assert.Equal(offered, Record.Exception(() => ADFRuleMachine.Instance.GetADFRuleSets(buffer, ref globalData)) == null);
        }

        // a rule of the given action bytes: a send-key action (0x4N) is followed by the code of its key
        private static ADFRule Rule(ADFGlobalData globalData, params int[] bytes)
        {
            ADFRule rule = new ADFRule(ref globalData, false);
            for (int i = 0; i < bytes.Length; i++)
            {
                ADFAction action = globalData.ActionLibrary.GetActionByADFValue(bytes[i]);
                // An action with a non-empty key list consumes the next byte as the index of its
                // key. For example, (0x20, 0x47, 9) gives two actions, the second sending key 9,
                // while 0x71 takes no code.
                if (action.KeyCodeList.Count > 0)
                {
                    // The pre-increment moves i past the key-code byte, so that byte is not read
                    // as an action of its own.
                    action.SetCurrentValue(action.KeyCodeList[bytes[++i]]);
                }
                rule.ADFActions.Add(action);
            }
            return rule;
        }

        #endregion
    }
}
