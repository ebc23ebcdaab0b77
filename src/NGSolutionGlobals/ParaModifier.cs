using System.Xml;

namespace NGSolutionGlobals
{
    /// <summary>
    /// How a save mode treats single parameters, from the parameter-mods node of AppConfigInternal.xml:
    /// <c>&lt;parameter id="135" mode="SPCI_CONFIGURATION" exclude="true" /&gt;</c> leaves a parameter out,
    /// <c>&lt;parameter id="98" mode="SPCI_CONFIGURATION" datatype="B" /&gt;</c> writes another value for one of its
    /// attributes. An entry without mode applies to every mode.
    /// </summary>
    public class ParaModifier
    {
        private XmlNode _parameterMods;

        public ParaModifier(XmlNode parameterMods)
        {
            _parameterMods = parameterMods;
        }

        public bool IsExcluded(string parameterID, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            XmlElement mod = GetMod(parameterID, "exclude", saveMode);
            return mod != null && mod.GetAttribute("exclude") == "true";
        }

        public string ModValue(string parameterID, string attributeName, string value, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            XmlElement mod = GetMod(parameterID, attributeName, saveMode);
            return mod == null ? value : mod.GetAttribute(attributeName);
        }

        private XmlElement GetMod(string parameterID, string attributeName, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            if (_parameterMods == null)
            {
                return null;
            }
            foreach (XmlElement mod in _parameterMods.SelectNodes("parameter"))
            {
                if (mod.GetAttribute("id") == parameterID && mod.HasAttribute(attributeName) &&
                    (!mod.HasAttribute("mode") || mod.GetAttribute("mode") == saveMode.ToString()))
                {
                    return mod;
                }
            }
            return null;
        }
    }
}
