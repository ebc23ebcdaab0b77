using System;

namespace NGReporter
{
    public static class ParamBarcodes
    {
        public static string DataFilePath { get; set; }

        public static bool LegacyScanner { get; set; }

        public static void LoadMandatoryParamList(string reporterSettingsXml, string xPath)
        {
            throw new NotImplementedException();
        }

        public static object SynapseBufferData { get; set; }

        public static string SynapseMetaFileVersion { get; set; }
    }
}
