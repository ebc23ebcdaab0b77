/*
 * Reads the statistic definitions once from an XML definition file into groups and an id index. It
 * then fills a StatScanner's Statistics either from a connected scanner, through RSMControl
 * attribute queries, or from a saved statistics XML file. Both paths build each value through
 * createItem, and any slowest-decode image goes through setImage, which writes it under a temp
 * folder that CleanImages removes. The single instance is created by the three-argument
 * GetManager; the parameterless overload returns null until then. Resets write zero only to the
 * resettable statistics the scanner's last read returned, so a read must come first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using NGScannerCommunication;
using NGSolutionGlobals;

namespace NGStatistics
{
    /// <summary>
    /// The statistics a scanner keeps (defined by STATDataDef.xml): read from a connected scanner through its
    /// attributes or from a statistics file (the XML SaveScannerStatistics writes), reset on the scanner.
    /// </summary>
    public class StatisticsManager
    {
        /// <summary>
        /// Day first and 24-hour clock, parsed with the invariant culture; a time stamp in any
        /// other form leaves TimeStamp unchanged.
        /// </summary>
        private const string FileTimeStampFormat = "dd/MM/yyyy HH:mm:ss";

        /// <summary>
        /// Shared by every caller; set by the first call to the three-argument GetManager.
        /// </summary>
        private static StatisticsManager _manager;
        private RSMControl _rsmControl;
        private List<StatGroup> _groups = new List<StatGroup>();
        /// <summary>
        /// Statistic definitions per group id, in file order; _items indexes the same objects by
        /// statistic id.
        /// </summary>
        private Dictionary<string, List<StatDefinitionItem>> _definitions = new Dictionary<string, List<StatDefinitionItem>>();
        private Dictionary<string, StatDefinitionItem> _items = new Dictionary<string, StatDefinitionItem>();

        /// <summary>
        /// Loading throws on an unreadable file. Because both indexes use Add, a statistic id
        /// repeated anywhere in the file, or a repeated group id, makes the constructor throw.
        /// </summary>
        private StatisticsManager(string statDataDefinitionFile, RSMControl rsmControl, bool showUninstrumentedStatistics)
        {
            _rsmControl = rsmControl;
            XmlDocument dataDefinition = new XmlDocument();
            dataDefinition.Load(statDataDefinitionFile);
            foreach (XmlElement groupElement in dataDefinition.DocumentElement.SelectNodes("group"))
            {
                StatGroup group = new StatGroup { ID = groupElement.GetAttribute("id"), Name = groupElement.GetAttribute("name") };
                List<StatDefinitionItem> items = new List<StatDefinitionItem>();
                foreach (XmlElement statElement in groupElement.SelectNodes("stat"))
                {
                    // Only the exact text "false" hides a statistic; a missing attribute counts as
                    // instrumented.
                    if (statElement.GetAttribute("instrumented") == "false" && !showUninstrumentedStatistics)
                        continue;
                    // An unknown or missing datatype makes Enum.Parse throw, since it is
                    // case-sensitive; reset is true only for the exact text "true".
                    StatDefinitionItem item = new StatDefinitionItem
                    {
                        ID = statElement.GetAttribute("id"),
                        Name = statElement.GetAttribute("name"),
                        DataType = (GlobalEnumerations.StatDataTypes)Enum.Parse(typeof(GlobalEnumerations.StatDataTypes), statElement.GetAttribute("datatype")),
                        IsResettable = statElement.GetAttribute("reset") == "true",
                        ImageID = statElement.HasAttribute("image") ? statElement.GetAttribute("image") : null
                    };
                    items.Add(item);
                    _items.Add(item.ID, item);
                }
                _groups.Add(group);
                // A group whose statistics were all filtered out still appears, with an empty
                // list.
                _definitions.Add(group.ID, items);
            }
        }

        public static StatisticsManager GetManager()
        {
            return _manager;
        }

        /// <summary>
        /// Arguments are used only on the first call; later calls return the existing instance and
        /// ignore them.
        /// </summary>
        public static StatisticsManager GetManager(string statDataDefinitionFile, RSMControl rsmControl, bool showUninstrumentedStatistics)
        {
            if (_manager == null)
            {
                _manager = new StatisticsManager(statDataDefinitionFile, rsmControl, showUninstrumentedStatistics);
            }
            return _manager;
        }

        private static string ImageFolder
        {
            get { return Path.Combine(Paths.Temp, "SlowestDecodeImages"); }
        }

        #region Definitions

        /// <summary>
        /// Fills groupList with the groups and returns the statistics of each group.
        /// </summary>
        public Dictionary<string, List<StatDefinitionItem>> GetAllDefinitions(Dictionary<string, StatGroup> groupList)
        {
            // Entries of groupList with the same id are replaced and others are kept. The returned
            // dictionary is the manager's own, so changes to it show in later calls.
            foreach (StatGroup group in _groups)
            {
                groupList[group.ID] = group;
            }
            return _definitions;
        }

        public List<StatDefinitionItem> GetStatisticsDefinition(string groupID)
        {
            List<StatDefinitionItem> items;
            // Returns null for an unknown group id, since TryGetValue leaves items at its default.
            _definitions.TryGetValue(groupID, out items);
            return items;
        }

        #endregion

        #region Connected scanner

        public GlobalEnumerations.ScannerObjectStates GetStatisticDataFromConnectedScanner(ref StatScanner scanner)
        {
            // Uses the installed plug-in when it is available, otherwise the latest one, then
            // reads with a fresh time stamp.
            scanner.Plugin = scanner.Scanner.PlugIn.IsAvailable ? scanner.Scanner.PlugIn : scanner.Scanner.LatestPlugIn;
            return UpdateStats(scanner, true);
        }

        /// <summary>
        /// Reads the statistics of the connected scanner again; updateTimeStamp: they are taken now.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates UpdateStats(StatScanner scanner, bool updateTimeStamp)
        {
            // Any failing status other than an invalid attribute, including a failure of the first
            // query, maps to ReadDataError.
            switch (readStatistics(scanner, updateTimeStamp))
            {
                case RSMStatus.RSM_SUCCESS:
                    return GlobalEnumerations.ScannerObjectStates.SUCCESS;
                case RSMStatus.RSM_INV_ATTRIBUTE:
                    return GlobalEnumerations.ScannerObjectStates.STATISTICS_NOT_SUPPORTED;
                default:
                    return GlobalEnumerations.ScannerObjectStates.ReadDataError;
            }
        }

        public RSMStatus RefreshScannerStatistics(ref StatScanner scanner)
        {
            // Unlike UpdateStats, hands back the raw RSMStatus.
            return readStatistics(scanner, true);
        }

        /// <summary>
        /// Reads the defined statistics the scanner has; RSM_INV_ATTRIBUTE when it has none.
        /// </summary>
        private RSMStatus readStatistics(StatScanner scanner, bool updateTimeStamp)
        {
            string attributeList;
            // Makes two queries: first the names of every attribute the scanner has, then the
            // values of only the defined statistics among them, so attributes the scanner lacks
            // are never requested.
            RSMStatus status = _rsmControl.GetAllScannerAttributes(scanner.Scanner, out attributeList);
            if (status != RSMStatus.RSM_SUCCESS)
                return status;
            // Attribute names are trimmed before comparison, so padding in the reply does not hide
            // a statistic.
            HashSet<string> available = new HashSet<string>(XElement.Parse(attributeList).Elements("attribute").Select(a => a.Value.Trim()));
            List<StatDefinitionItem> definitions = _items.Values.Where(d => available.Contains(d.ID)).ToList();
            if (definitions.Count == 0)
                return RSMStatus.RSM_INV_ATTRIBUTE;

            string output;
            // Example: definitions with ids 10 and 20 give the request
            // <attrib_list>10,20</attrib_list>.
            status = _rsmControl.GetScannerAttributes(scanner.Scanner, "<attrib_list>" + string.Join(",", definitions.Select(d => d.ID)) + "</attrib_list>", out output);
            if (status != RSMStatus.RSM_SUCCESS)
                return status;
            // Ids are trimmed but values are kept exactly as sent; a repeated id in the reply
            // makes ToDictionary throw.
            Dictionary<string, string> values = XElement.Parse(output).Elements("attribute").ToDictionary(a => a.Element("id").Value.Trim(), a => a.Element("value").Value);
            // Replaces the whole dictionary, so statistics from an earlier read that the scanner
            // no longer reports disappear. A requested id missing from the reply throws
            // KeyNotFoundException.
            scanner.Statistics = definitions.ToDictionary(d => d.ID, d => createItem(d, values[d.ID], false));
            if (updateTimeStamp)
                scanner.TimeStamp = DateTime.Now;
            return status;
        }

        public bool ResetStatistics(ref StatScanner scanner, string groupID)
        {
            // An unknown group id throws KeyNotFoundException.
            return reset(scanner, _definitions[groupID]);
        }

        public bool ResetAllStatistics(ref StatScanner scanner)
        {
            return reset(scanner, _items.Values);
        }

        /// <summary>
        /// Sets the resettable statistics of the scanner to 0, persistently.
        /// </summary>
        private bool reset(StatScanner scanner, IEnumerable<StatDefinitionItem> definitions)
        {
            // Only statistics that are both resettable and present in the last read are zeroed;
            // before any read Statistics is empty, so an empty attrib_list is sent. Example: a
            // group holding one resettable statistic read from the scanner and one non-resettable
            // statistic yields a single attribute element.
            string attributes = string.Concat(definitions.Where(d => d.IsResettable && scanner.Statistics.ContainsKey(d.ID))
                                                         .Select(d => "<attribute><id>" + d.ID + "</id><datatype>D</datatype><value>0</value></attribute>"));
            // Returns true only when SetAttributes reports RSM_SUCCESS.
            return _rsmControl.SetAttributes(scanner.Scanner, "<attrib_list>" + attributes + "</attrib_list>", true) == RSMStatus.RSM_SUCCESS;
        }

        /// <summary>
        /// Fetches the image of the slowest decode (the statistic's image attribute, bytes as hex) from the scanner.
        /// </summary>
        public void GetSlowestDecodeImage(ref StatScanner statScanner, string statID)
        {
            // An unknown statID throws KeyNotFoundException. A statistic without an image
            // attribute, or a failed query, leaves the item unchanged.
            string imageID = _items[statID].ImageID;
            string output;
            if (imageID != null && _rsmControl.GetScannerAttributes(statScanner.Scanner, "<attrib_list>" + imageID + "</attrib_list>", out output) == RSMStatus.RSM_SUCCESS)
            {
                string hex = XElement.Parse(output).Element("attribute").Element("value").Value;
                // The value is split on spaces and each part is read as base 16; for example, "0A
                // 1B" gives bytes 10 and 27. The statistic must already be in Statistics or the
                // indexer throws.
                setImage(statScanner, statScanner.Statistics[statID], hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray());
            }
        }

        #endregion

        #region Statistics file

        public GlobalEnumerations.ScannerObjectStates GetStatisticDataFromFile(ref StatScanner scanner)
        {
            XmlDocument document = new XmlDocument();
            // Errors from Load are not caught, so the method either returns SUCCESS or throws.
            document.Load(scanner.Filename);
            // The time stamp and notes are found anywhere in the document; a missing notes element
            // yields an empty string.
            XmlNode timeStampNode = document.SelectSingleNode("//time-stamp");
            DateTime timeStamp;
            if (timeStampNode != null && DateTime.TryParseExact(timeStampNode.InnerText, FileTimeStampFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp))
                scanner.TimeStamp = timeStamp;
            XmlNode notesNode = document.SelectSingleNode("//notes");
            scanner.Notes = notesNode == null ? "" : notesNode.InnerText;

            // Starts from an empty dictionary so nothing from an earlier read or file survives.
            scanner.Statistics = new Dictionary<string, StatItem>();
            foreach (XmlElement attribute in document.SelectNodes("/scanner-statistics/attrib_list/attribute"))
            {
                StatDefinitionItem definition;
                // Each attribute needs id, value and datatype child elements. Ids not in the
                // loaded definitions are skipped, including uninstrumented ones filtered out at
                // startup.
                if (!_items.TryGetValue(attribute["id"].InnerText, out definition))
                    continue;
                // Datatype "S" marks a value already stored as shown text, so it is kept as is
                // rather than parsed as a number.
                StatItem item = createItem(definition, attribute["value"].InnerText, attribute["datatype"].InnerText == "S");
                if (attribute["slowest-decode-image"] != null)
                    setImage(scanner, item, Convert.FromBase64String(attribute["slowest-decode-image"].InnerText));
                // If an id is repeated in the file, the last one wins.
                scanner.Statistics[item.ID] = item;
            }
            return GlobalEnumerations.ScannerObjectStates.SUCCESS;
        }

        #endregion

        /// <summary>
        /// True when the scanner gave (or the file holds) at least one defined statistic.
        /// </summary>
        public bool IsMetricsSupported(StatScanner scanner)
        {
            return scanner.Statistics.Count > 0;
        }

        /// <summary>
        /// A statistic from its value: the scanner's value (shown by its data type) or, isDisplayValue, the value as shown.
        /// </summary>
        private static StatItem createItem(StatDefinitionItem definition, string value, bool isDisplayValue)
        {
            // Both values start as the raw text; only counters and dynamic downtime values are
            // converted below.
            StatItem item = new StatItem { ID = definition.ID, Name = definition.Name, DataType = definition.DataType, CurrentValue = value, DisplayValue = value };
            if (!isDisplayValue && (definition.DataType == GlobalEnumerations.StatDataTypes.Counter || definition.DataType == GlobalEnumerations.StatDataTypes.DynamicDowntime))
            {
                // Throws on text that is not an integer. Example: a DynamicDowntime of 3725 is
                // kept as the number 3725 and shown as "01:02:05", while a Counter shows the
                // number itself.
                long number = long.Parse(value, CultureInfo.InvariantCulture);
                item.CurrentValue = number;
                item.DisplayValue = definition.DataType == GlobalEnumerations.StatDataTypes.Counter ? (object)number : TimeSpan.FromSeconds(number).ToString();
            }
            return item;
        }

        #region Slowest-decode image

        /// <summary>
        /// Keeps the image in the temp image folder and shows it from there; an image that cannot be decoded leaves NoImage.
        /// </summary>
        private void setImage(StatScanner scanner, StatItem item, byte[] image)
        {
            // Named by serial number and statistic id, so a later image of the same statistic on
            // the same scanner overwrites the earlier file.
            string file = Path.Combine(ImageFolder, scanner.SerialNumber + "_" + item.ID + ".jpg");
            // Created on every call, since CleanImages may have removed it.
            Directory.CreateDirectory(ImageFolder);
            // Write errors are not caught; only a failure to decode the written file is turned
            // into NoImage.
            File.WriteAllBytes(file, image);
            try
            {
                loadImage(item, file);
                item.ImageState = GlobalEnumerations.StatSlowestDecodeImageStates.ValidImage;
            }
            catch (Exception)
            {
                item.ImageState = GlobalEnumerations.StatSlowestDecodeImageStates.NoImage;
            }
        }

        private static void loadImage(StatItem item, string file)
        {
            // BitmapCacheOption.OnLoad reads the whole image at creation, so the file is not held
            // open and CleanImages can delete it later.
            item.SlowestImage = BitmapFrame.Create(new Uri(file), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        public void CleanImages()
        {
            // Deletes the folder with every image in it; when no image was saved it does nothing.
            if (Directory.Exists(ImageFolder))
            {
                Directory.Delete(ImageFolder, true);
            }
        }

        #endregion
    }
}
