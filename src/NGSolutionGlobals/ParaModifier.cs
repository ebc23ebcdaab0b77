using System;
using System.Xml;

namespace NGSolutionGlobals
{
    public class ParaModifier
    {
        private XmlNode _parameterMods;

        public ParaModifier(XmlNode parameterMods)
        {
            _parameterMods = parameterMods;
        }

        public bool IsExcluded(string parameterID, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            throw new NotImplementedException();
        }

        public string ModValue(string parameterID, string attributeName, string value, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            throw new NotImplementedException();
        }
    }
}
