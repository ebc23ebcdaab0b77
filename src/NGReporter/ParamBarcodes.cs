using System.Collections.Generic;
using System.Xml;

namespace NGReporter
{
    /// <summary>
    /// Settings of the programming barcodes: where the reporter's data file is, the Synapse metadata,
    /// and the parameters printed whatever the layout (the mandatory ones).
    /// </summary>
    public static class ParamBarcodes
    {
        public static string DataFilePath { get; set; }

        public static bool LegacyScanner { get; set; }

        public static object SynapseBufferData { get; set; }

        public static string SynapseMetaFileVersion { get; set; }

        internal static List<string> MandatoryParams { get; private set; } = new List<string>();

        /// <summary>
        /// Reads the comma-separated parameter IDs at xPath of the reporter settings.
        /// </summary>
        public static void LoadMandatoryParamList(string reporterSettingsXml, string xPath)
        {
            List<string> mandatory = new List<string>();
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(reporterSettingsXml);
            XmlNode node = settings.SelectSingleNode(xPath);
            if (node != null)
            {
                foreach (string id in node.InnerText.Split(','))
                {
                    if (id.Trim().Length > 0)
                    {
                        mandatory.Add(id.Trim());
                    }
                }
            }
            MandatoryParams = mandatory;
        }
    }
}
