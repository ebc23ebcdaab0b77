using System;
using System.Xml;
using NGSolutionGlobals;

namespace NGDLParsingCodec
{
    public static class DLParsingCodec
    {
        private static XmlDocument _codecDefinition = new XmlDocument();

        public static void DLPBufferToDLPDom(ref DLParsingParaCat dlpParaCat, string buffer)
        {
            throw new NotImplementedException();
        }

        public static void DLPDomToDLPBuffer(DLParsingParaCat dlpParaCat, out string buffer)
        {
            throw new NotImplementedException();
        }

        public static DLParsingGlobalData GetDLParsingGlobalData(string dlpVersion)
        {
            throw new NotImplementedException();
        }

        public static void Init(string codecDefinitionFile)
        {
            _codecDefinition = new XmlDocument();
            _codecDefinition.Load(codecDefinitionFile);
        }

        public static void SetDefault(DLParsingParaCat dlpParaCat, string defaultBuffer)
        {
            throw new NotImplementedException();
        }

        public static void SetToDefault(DLParsingParaCat dlpParaCat)
        {
            throw new NotImplementedException();
        }
    }
}
