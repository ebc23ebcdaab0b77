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
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        // a new rule that sends the data, then the given key of the "Keys" group (9 = Tab, 13 = Enter)
        private static ADFRule NewRule(string name, int keyCode)
        {
            ADFRule rule = Manager.GetNewRule();
            rule.Name = name + " " + Guid.NewGuid().ToString("N");
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            ADFAction sendKey = globalData.ActionLibrary.GetActionByADFValue(0x47);
            sendKey.SetCurrentValue(sendKey.KeyCodeList[keyCode]);
            rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x20));
            rule.ADFActions.Add(sendKey);
            return rule;
        }

        private static string Buffer(ADFRule rule)
        {
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            ADFRuleSet ruleSet = new ADFRuleSet(0, "0", ref globalData);
            ruleSet.Rules.Add(rule);
            return ADFRuleMachine.Instance.GetADFBuffer(new Dictionary<int, ADFRuleSet> { { 0, ruleSet } }, GlobalEnumerations.ADFBufferType.ENHANCED);
        }

        private static Dictionary<int, ADFRule> Library()
        {
            Dictionary<int, ADFRule> library;
            Assert.Equal(IO.Success, Manager.GetADFLibrary(out library));
            return library;
        }

        [Fact]
        public void NewRuleTakesATakenNameChanged()
        {
            ADFRule rule = Manager.GetNewRule();
            rule.Name = "Rule";
            ObservableCollection<ADFRule> rules = new ObservableCollection<ADFRule> { rule };

            Assert.True(rule.IsSavedToLibrary);
            Assert.Equal("Rule (1)", Manager.GetNewADFRuleName("Rule", rules));
            Assert.Equal("Other", Manager.GetNewADFRuleName("Other", rules));
        }

        [Fact]
        public void SavedRuleIsListedAfterReloadAndItsNameIsThenTaken()
        {
            ADFRule rule = NewRule("Saved", 9);

            Assert.Equal(GlobalEnumerations.ADFReturnCodes.Success, Manager.SaveRuleToLibrary(rule));
            ADFRule loaded = Library().Values.Single(r => r.Name == rule.Name);
            Assert.Equal(Buffer(rule), Buffer(loaded));
            Assert.Equal(GlobalEnumerations.ADFReturnCodes.DuplicateRuleName, Manager.SaveRuleToLibrary(rule));

            // the library as edited replaces the installed one
            ObservableCollection<ADFRule> edited = new ObservableCollection<ADFRule>(Library().Values.Where(r => r.Name != rule.Name));
            Assert.Equal(IO.Success, Manager.SaveADFLibrary(edited));
            Assert.DoesNotContain(Library().Values, r => r.Name == rule.Name);
        }

        [Fact]
        public void ExportedLibraryListsItsOwnRules()
        {
            Assert.Equal(GlobalEnumerations.ADFReturnCodes.Success, Manager.SaveRuleToLibrary(NewRule("Installed", 13)));
            ADFRule rule = NewRule("Exported", 9);
            string path = Path.Combine(TestEnvironment.Root, rule.Name + ".adflib");

            Assert.Equal(IO.Success, Manager.ExportADFLibrary(new ObservableCollection<ADFRule> { rule }, path));
            Dictionary<int, ADFRule> library;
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

            Dictionary<int, ADFRule> imported;
            Assert.Equal(IO.Success, Manager.ImportADFRule(path, overwrite, out imported));
            Assert.Contains(imported.Values, r => r.Name == rule.Name);

            ADFRule changed = NewRule("Imported", 13);
            changed.Name = rule.Name;
            File.Delete(path);
            Assert.Equal(IO.Success, Manager.ExportADFRule(changed, path));
            Assert.Equal(IO.Success, Manager.ImportADFRule(path, overwrite, out imported));
            ADFRule installed = Library().Values.Single(r => r.Name == rule.Name);
            Assert.Equal(Buffer(NewRule("Expected", expectedKey)), Buffer(installed));
        }

        [Fact]
        public void CorruptLibraryIsInvalidDataAndCannotBeImported()
        {
            string path = Path.Combine(TestEnvironment.Root, "corrupt.adflib");
            File.WriteAllText(path, "<adf-library><rule name=\"Broken\" version=\"1.1\">0x20 0x99</rule></adf-library>");

            Dictionary<int, ADFRule> library;
            Assert.Equal(IO.InvalidData, Manager.GetADFLibrary(out library, path));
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
                Assert.Equal(IO.READONLY, Manager.ExportADFRule(NewRule("ReadOnly", 9), path));
                Assert.Equal(IO.READONLY, Manager.ExportADFLibrary(new ObservableCollection<ADFRule>(), path));
                Assert.Equal("kept", File.ReadAllText(path));
            }
            finally
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
        }
    }
}
