using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGADFMachine
{
    public class ADFRuleMachine
    {
        public static ADFRuleMachine Instance { get; } = new ADFRuleMachine();

        public string ADFCodecDefPath { get; set; }

        public string ADFLibraryPath { get; set; }

        public void ExportToFile(List<ADFRule> ruleLibrary, string filePath)
        {
            throw new NotImplementedException();
        }

        public string GetADFBuffer(Dictionary<int, ADFRuleSet> ruleSets, GlobalEnumerations.ADFBufferType bufferType)
        {
            throw new NotImplementedException();
        }

        public List<ADFRule> GetADFRuleLibrary()
        {
            throw new NotImplementedException();
        }

        public Dictionary<int, ADFRuleSet> GetADFRuleSets(string adfBuffer, ref ADFGlobalData globalData)
        {
            throw new NotImplementedException();
        }

        public void ImportFromFile(string filePath, bool overwrite)
        {
            throw new NotImplementedException();
        }

        public ADFGlobalData InitialiseADF(string adfVersion)
        {
            throw new NotImplementedException();
        }

        public ADFGlobalData InitialiseADF(string adfVersion, List<string> supportedCapabilityIDs, int actionMemChunkSize, int criteriaMemChunkSize, int bufferSize)
        {
            throw new NotImplementedException();
        }

        public bool SaveRuleToLibrary(List<ADFRule> ruleLibrary)
        {
            throw new NotImplementedException();
        }
    }
}
