using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGUDIParsingCodec
{
    public static class UDICodec
    {
        public static bool EnableSavingFlexiScript { get; set; }

        public static Dictionary<string, IUDIParsingGlobalData> LoadUDIDataSetVersions(string codecDefinitionFile)
        {
            throw new NotImplementedException();
        }

        public static string UdiDomToUdiBuffer(UDIParsingParaCat udiParaCat)
        {
            throw new NotImplementedException();
        }
    }
}
