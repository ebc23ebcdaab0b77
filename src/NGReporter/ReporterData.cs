using System.Collections.Generic;
using System.Xml;

namespace NGReporter
{
    /// <summary>
    /// The reporter's texts and special barcodes, read from ReporterData.xml in ParamBarcodes.DataFilePath.
    /// </summary>
    internal static class ReporterData
    {
        private static XmlDocument Load()
        {
            XmlDocument document = new XmlDocument();
            document.Load(ParamBarcodes.DataFilePath + @"\ReporterData.xml");
            return document;
        }

        /// <summary>
        /// The title lines of a report; there are always at least 11, as callers fill title[1..10].
        /// </summary>
        public static string[] Titles(string report)
        {
            List<string> titles = Texts(report, "title");
            while (titles.Count < 11)
            {
                titles.Add("");
            }
            return titles.ToArray();
        }

        public static List<string> Texts(string report, string element)
        {
            List<string> texts = new List<string>();
            foreach (XmlNode node in Load().SelectNodes("/reporter/reports/report[@name='" + report + "']/" + element))
            {
                texts.Add(node.InnerText);
            }
            return texts;
        }

        public static string Resource(string resourcePath)
        {
            XmlNode node = Load().SelectSingleNode("/reporter/resources/" + resourcePath);
            return node == null ? "" : node.InnerText;
        }

        /// <summary>
        /// A special programming barcode (set defaults, enable parameter scanning…): its data, and its caption.
        /// </summary>
        public static string Barcode(string name, out string caption)
        {
            XmlElement node = (XmlElement)Load().SelectSingleNode("/reporter/param-barcodes/barcode[@name='" + name + "']");
            caption = node == null ? "" : node.GetAttribute("caption");
            return node == null ? "" : node.InnerText;
        }
    }
}
