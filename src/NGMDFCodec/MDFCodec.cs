using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGMDFCodec
{
    public static class MDFCodec
    {
        public static string ConvertHexBytesToString(string hexBytes)
        {
            throw new NotImplementedException();
        }

        public static string ConvertStringToHexBytes(string value)
        {
            throw new NotImplementedException();
        }

        public static bool EnableSavingFlexiScript { get; set; }

        public static MDFGlobalData GetMDFGlobalData(string mdfVersion, string flexiScriptVersion, string buildBlocksVersion)
        {
            throw new NotImplementedException();
        }

        public static void Init(string codecDefinitionFile, List<string> supportedCapabilityIDs, List<BarcodeList> barcodeList)
        {
            throw new NotImplementedException();
        }

        public static string MDFDomToMDFBuffer(MDFParaCat mdfParaCat)
        {
            throw new NotImplementedException();
        }
    }
}
