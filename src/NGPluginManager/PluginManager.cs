using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using NGSolutionGlobals;

namespace NGPluginManager
{
    // The local plug-in library. A plug-in file (.scnplg) is one XML document:
    // <plug-in schema-version="1.0" family="DS4308" name="STANDARD" revision="R0010" build="1" type="Standard"
    //          firmware="PAAAJS00-001-R00" firmware-name="..." release-date="2015-06-01" [combined-firmware rsm-version]>
    //   <model>DS4308-SR00007ZZWW</model>...                  the models it supports
    //   <component model="..." firmware="..."/>...             firmware of each part of a combined plug-in
    //   <firmware-download capability="PatchApply" driver-version="3.0"/>
    //   <file type="EntryPoint" name="PAAAJS00.DAT" hash="MD5 hex">base64</file>...   firmware files
    //   <capability id="PARAMETER|TRIGGER|ADF|METRICS|communicationModes">  holding capabilities, attributes, protocols:
    //     <capability id="ADF">...</capability> <attribute id="...">value</attribute> <protocol id="..."/>
    //   </capability>...
    //   <programming-barcode id="PBC-CODE128" height="65" mil="10" per-page="6" max-chars="40"/>...
    //   <parameters> the parameter XML of the preferences (ReadParameters) </parameters>
    // </plug-in>
    // The library folder holds each imported plug-in as <FullNameEx>.scnplg, its firmware files in the folder
    // <FullNameEx>, and RecentFamilies.txt (the recently used families, one a line, the latest first).
    public class PluginManager
    {
        private const string PluginExtension = ".scnplg";

        private static PluginManager _pluginManager;

        private string _pluginFolder;
        private List<string> _discontinuedPlugins;
        private List<ScannerPlugInVersion> _localPlugins;

        private PluginManager(string pluginFolder, string logPath, List<string> discontinuedPlugins)
        {
            _pluginFolder = pluginFolder;
            _discontinuedPlugins = discontinuedPlugins;
            Directory.CreateDirectory(_pluginFolder);
            Directory.CreateDirectory(logPath);
            // the plug-in list and plug-in attribute reports are written there
            Directory.CreateDirectory(Paths.ScannerPluginListPath);
            Directory.CreateDirectory(Paths.AppDeveloperReportPath);
            RefreshLocalPluginList();
        }

        public static PluginManager GetPluginManager()
        {
            return _pluginManager;
        }

        public static PluginManager GetPluginManager(string pluginFolder, string pluginTempFolder, string logPath, bool isAppFirstRun, List<string> discontinuedPlugins)
        {
            if (_pluginManager == null)
            {
                _pluginManager = new PluginManager(pluginFolder, logPath, discontinuedPlugins);
            }
            return _pluginManager;
        }

        /// <summary>
        /// Raised when a plug-in file of the library cannot be read.
        /// </summary>
        public event EventHandler FileCorruptionErrorOccured;

        #region Library

        /// <summary>
        /// Reads the library folder again; corrupt files raise FileCorruptionErrorOccured, they and discontinued plug-ins are left out.
        /// </summary>
        public void RefreshLocalPluginList()
        {
            List<ScannerPlugInVersion> plugins = new List<ScannerPlugInVersion>();
            foreach (string file in Directory.GetFiles(_pluginFolder, "*" + PluginExtension).OrderBy(f => f))
            {
                try
                {
                    ScannerPlugInVersion version = readVersion(load(file));
                    if (!_discontinuedPlugins.Contains(version.FullNameEx))
                        plugins.Add(version);
                }
                catch (Exception)
                {
                    onFileCorruption();
                }
            }
            _localPlugins = plugins;
        }

        /// <summary>
        /// Copies a plug-in file into the library, its firmware files beside it.
        /// Throws PluginManagerException: PathNotFound, FileLoadError (unreadable, or a firmware file not matching its hash),
        /// FirmwareFileExist (this version, or a later build of it, is installed; the message is its name), FileCopyError.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes ImportPlugin(string fileName, ref string pluginName, List<Version> compatiblePluginVersions)
        {
            if (!File.Exists(fileName))
                throw new PluginManagerException(ExceptionType.PathNotFound, fileName);

            ScannerPlugInVersion version;
            Dictionary<string, byte[]> firmwareFiles;
            try
            {
                XmlElement root = load(fileName);
                version = readVersion(root);
                firmwareFiles = readFirmwareFiles(root);
            }
            catch (Exception)
            {
                throw new PluginManagerException(ExceptionType.FileLoadError, fileName);
            }

            pluginName = version.FullNameEx;
            if (compatiblePluginVersions.Count > 0 && !compatiblePluginVersions.Exists(v => double.Parse(v.ToString(), CultureInfo.InvariantCulture) == version.SchemaVersion))
                return GlobalEnumerations.IOReturnCodes.ErrorVersionCheckFailed;

            ScannerPlugInVersion installed = _localPlugins.Find(p => p.FullNameEx == version.FullNameEx);
            if (installed != null && installed >= version)
                throw new PluginManagerException(ExceptionType.FirmwareFileExist, version.FullNameEx);

            try
            {
                foreach (KeyValuePair<string, byte[]> firmwareFile in firmwareFiles)
                {
                    Directory.CreateDirectory(firmwareFolder(version));
                    File.WriteAllBytes(firmwareFolder(version) + "\\" + firmwareFile.Key, firmwareFile.Value);
                }
                File.Copy(fileName, pluginFile(version), true);
            }
            catch (Exception)
            {
                throw new PluginManagerException(ExceptionType.FileCopyError, fileName);
            }
            RefreshLocalPluginList();
            return GlobalEnumerations.IOReturnCodes.Success;
        }

        public List<ScannerFamily> GetLocalPluginList()
        {
            return groupByPlugin(_localPlugins)
                .GroupBy(p => p.LatestPlugIn.Family)
                .Select(g => new ScannerFamily(g.Key) { ScannerPlugInList = g.ToList() })
                .ToList();
        }

        /// <summary>
        /// The plug-ins of a model; a family name stands for all its models.
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByModel(string model)
        {
            return groupByPlugin(_localPlugins.Where(v => supports(v, model)));
        }

        /// <summary>
        /// The plug-ins that support both models (a scanner and its cradle).
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByModels(string model, string secondaryModel)
        {
            return groupByPlugin(_localPlugins.Where(v => supports(v, model) && supports(v, secondaryModel)));
        }

        /// <summary>
        /// The plug-ins of a model, each with only its versions for the firmware.
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByModelFirmware(string model, string firmware)
        {
            return groupByPlugin(_localPlugins.Where(v => supports(v, model) && runs(v, firmware)));
        }

        /// <summary>
        /// The plug-ins with versions for the firmware; the start of a firmware name matches all firmware so named.
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByFirmware(string firmware)
        {
            return groupByPlugin(_localPlugins.Where(v => runs(v, firmware)));
        }

        private static bool supports(ScannerPlugInVersion version, string model)
        {
            return version.Family == model || version.Models.Contains(model);
        }

        private static bool runs(ScannerPlugInVersion version, string firmware)
        {
            return version.Firmware.StartsWith(firmware) || version.FirmwareComponents.Values.Any(f => f.StartsWith(firmware));
        }

        /// <summary>
        /// New ScannerPlugIn objects each time (callers add and remove versions).
        /// </summary>
        private static List<ScannerPlugIn> groupByPlugin(IEnumerable<ScannerPlugInVersion> versions)
        {
            List<ScannerPlugIn> plugins = new List<ScannerPlugIn>();
            foreach (IGrouping<string, ScannerPlugInVersion> samePlugin in versions.GroupBy(v => v.PluginName + "|" + v.Type))
            {
                ScannerPlugIn plugin = new ScannerPlugIn(samePlugin.First().Family, samePlugin.First().Name);
                foreach (ScannerPlugInVersion version in samePlugin)
                {
                    plugin.AddPluginVersion(version);
                }
                plugins.Add(plugin);
            }
            return plugins;
        }

        #endregion

        #region Recently used families

        private string recentFamiliesFile
        {
            get { return _pluginFolder + "\\RecentFamilies.txt"; }
        }

        private List<string> readRecentFamilies()
        {
            return File.Exists(recentFamiliesFile) ? File.ReadAllLines(recentFamiliesFile).ToList() : new List<string>();
        }

        /// <summary>
        /// The installed families in the order they were last used, the latest first.
        /// </summary>
        public List<ScannerFamily> GetRecentlyUsedScannerFamilies()
        {
            List<ScannerFamily> families = GetLocalPluginList();
            return readRecentFamilies().Select(name => families.Find(f => f.Name == name)).Where(f => f != null).ToList();
        }

        public void UpdateRecentlyUsedScannerFamilyList(string scannerFamily)
        {
            List<string> names = readRecentFamilies();
            names.Remove(scannerFamily);
            names.Insert(0, scannerFamily);
            File.WriteAllLines(recentFamiliesFile, names);
        }

        #endregion

        #region One plug-in

        /// <summary>
        /// Reads the capabilities of an installed version, its firmware download among them, from its file
        /// (a version not in the library keeps its own).
        /// </summary>
        public void FillCapabilities(ScannerPlugInVersion pluginVersion)
        {
            if (!File.Exists(pluginFile(pluginVersion)))
                return;
            try
            {
                XmlElement root = load(pluginFile(pluginVersion));
                pluginVersion.Capabilities = readCapabilities(root);
                readFirmwareDownload(pluginVersion, root);
            }
            catch (XmlException)
            {
                onFileCorruption();
                throw;
            }
        }

        /// <summary>
        /// The offline scanner an installed plug-in describes: its parameter tree with default values, the parameters flat
        /// by ID and by category, its capabilities and programming barcodes. State OK, PLUGIN_READ_FAILED when the file
        /// is gone, CORRUPTED when it cannot be read.
        /// </summary>
        public Scanner GetScanner(ScannerPlugInVersion pluginVersion)
        {
            Scanner scanner = new Scanner() { Family = pluginVersion.Family, Model = pluginVersion.Models.FirstOrDefault(), Plugin = pluginVersion };
            if (!File.Exists(pluginFile(pluginVersion)))
            {
                scanner.State = GlobalEnumerations.ScannerObjectStates.PLUGIN_READ_FAILED;
                return scanner;
            }
            try
            {
                XmlElement root = load(pluginFile(pluginVersion));
                pluginVersion.Capabilities = readCapabilities(root);
                scanner.Capabilities = pluginVersion.Capabilities;
                Capability communicationModes;
                scanner.IsBluetoothScanner = scanner.Capabilities.TryGetValue(GlobalEnumerations.NGScannerCapabilities.communicationModes, out communicationModes)
                    && communicationModes.Protocols.Exists(p => p.ID.Contains("BT"));
                foreach (XmlElement barcode in root.SelectNodes("programming-barcode"))
                {
                    scanner.SupportedProgrammingBarcodeTypes.Add(new ProgrammingBarcodeType()
                    {
                        BarcodeID = barcode.GetAttribute("id"),
                        BarcodeHeight = int.Parse(barcode.GetAttribute("height")),
                        MILSize = int.Parse(barcode.GetAttribute("mil")),
                        MaxBarcodesPerPage = int.Parse(barcode.GetAttribute("per-page")),
                        MaxCharLength = int.Parse(barcode.GetAttribute("max-chars"))
                    });
                }
                scanner.ScannerParameters = ReadParameters(root["parameters"].ChildNodes);
                addRawParameters(scanner, scanner.ScannerParameters, null, "");
                scanner.State = GlobalEnumerations.ScannerObjectStates.OK;
            }
            catch (Exception)
            {
                onFileCorruption();
                scanner.State = GlobalEnumerations.ScannerObjectStates.CORRUPTED;
            }
            return scanner;
        }

        /// <summary>
        /// Adds the parameters of the tree to RawParameterDictionary and to the RawParameterGroups of their categories
        /// (the groups at the top; parameters at the top go to "root"), each with the path of its group titles.
        /// </summary>
        private void addRawParameters(Scanner scanner, List<ParameterItem> items, RawParameterGroup category, string path)
        {
            foreach (ParameterItem item in items)
            {
                ParameterGroup group = item.Item as ParameterGroup;
                if (group != null)
                {
                    RawParameterGroup groupCategory = category;
                    if (groupCategory == null)
                    {
                        groupCategory = new RawParameterGroup(group.Name, group.Title);
                        scanner.RawParameterGroups[group.Name] = groupCategory;
                    }
                    addRawParameters(scanner, group.Items, groupCategory, path == "" ? group.Title : path + "\\" + group.Title);
                    continue;
                }
                Parameter parameter = (Parameter)item.Item;
                if (category == null)
                {
                    if (!scanner.RawParameterGroups.ContainsKey("root"))
                        scanner.RawParameterGroups["root"] = new RawParameterGroup("root", "root");
                    category = scanner.RawParameterGroups["root"];
                }
                parameter.AbsolutePath = path;
                category.Parameters.Add(parameter);
                scanner.RawParameterDictionary[parameter.ID] = parameter;
            }
        }

        /// <summary>
        /// The firmware files a plug-in file carries, with the hash of each.
        /// </summary>
        public MetadataInformation ReadMetadataDatInfo(string pluginPath)
        {
            MetadataInformation information = new MetadataInformation();
            foreach (XmlElement file in load(pluginPath).SelectNodes("file"))
            {
                information.FirmwareHashes[file.GetAttribute("name")] = file.GetAttribute("hash");
            }
            return information;
        }

        /// <summary>
        /// True when the file's MD5 hash is the one the metadata gives.
        /// </summary>
        public bool IsFirmwareValid(FileInfo fileInfo, string hashFromMetadata)
        {
            using (FileStream stream = fileInfo.OpenRead())
            {
                return md5(stream) == hashFromMetadata.ToLowerInvariant();
            }
        }

        #endregion

        #region Plug-in file

        private string pluginFile(ScannerPlugInVersion version)
        {
            return _pluginFolder + "\\" + version.FullNameEx + PluginExtension;
        }

        private string firmwareFolder(ScannerPlugInVersion version)
        {
            return _pluginFolder + "\\" + version.FullNameEx;
        }

        private static XmlElement load(string file)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(file);
            return document.DocumentElement;
        }

        private void onFileCorruption()
        {
            if (FileCorruptionErrorOccured != null)
                FileCorruptionErrorOccured(this, EventArgs.Empty);
        }

        private ScannerPlugInVersion readVersion(XmlElement root)
        {
            ScannerPlugInVersion version = new ScannerPlugInVersion()
            {
                Family = root.GetAttribute("family"),
                Name = root.GetAttribute("name"),
                Revision = root.GetAttribute("revision"),
                Build = int.Parse(root.GetAttribute("build")),
                Type = (GlobalEnumerations.NGPluginTypes)Enum.Parse(typeof(GlobalEnumerations.NGPluginTypes), root.GetAttribute("type")),
                SchemaVersion = number(root, "schema-version"),
                RSMVersion = number(root, "rsm-version"),
                Firmware = root.GetAttribute("firmware"),
                FirmwareDisplayName = root.GetAttribute("firmware-name"),
                CombinedFirmware = root.GetAttribute("combined-firmware"),
                ReleaseDate = DateTime.ParseExact(root.GetAttribute("release-date"), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                IsAvailable = true
            };
            foreach (XmlElement model in root.SelectNodes("model"))
            {
                version.Models.Add(model.InnerText);
            }
            foreach (XmlElement component in root.SelectNodes("component"))
            {
                version.FirmwareComponents[component.GetAttribute("model")] = component.GetAttribute("firmware");
            }
            readFirmwareDownload(version, root);
            foreach (XmlElement file in root.SelectNodes("file"))
            {
                GlobalEnumerations.ScannerPluginFileTypes type = (GlobalEnumerations.ScannerPluginFileTypes)Enum.Parse(typeof(GlobalEnumerations.ScannerPluginFileTypes), file.GetAttribute("type"));
                version.FilePaths[type] = firmwareFolder(version) + "\\" + file.GetAttribute("name");
            }
            return version;
        }

        /// <summary>
        /// How the version's firmware is downloaded to a scanner (Unknown when the plug-in does not say), and up to which driver version.
        /// </summary>
        private static void readFirmwareDownload(ScannerPlugInVersion version, XmlElement root)
        {
            XmlElement download = root["firmware-download"];
            version.FirmwareDownloadCapability = download == null ? GlobalEnumerations.FirmwareDownloadCapabilities.Unknown
                : (GlobalEnumerations.FirmwareDownloadCapabilities)Enum.Parse(typeof(GlobalEnumerations.FirmwareDownloadCapabilities), download.GetAttribute("capability"));
            version.FirmwareDownloadDriverVersion = new Version(download == null ? "0.0" : download.GetAttribute("driver-version"));
        }

        private static double number(XmlElement element, string attribute)
        {
            string text = element.GetAttribute(attribute);
            return text == "" ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, byte[]> readFirmwareFiles(XmlElement root)
        {
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            foreach (XmlElement file in root.SelectNodes("file"))
            {
                byte[] data = Convert.FromBase64String(file.InnerText);
                if (md5(new MemoryStream(data)) != file.GetAttribute("hash").ToLowerInvariant())
                    throw new InvalidDataException(file.GetAttribute("name"));
                files[file.GetAttribute("name")] = data;
            }
            return files;
        }

        private static string md5(Stream stream)
        {
            using (MD5 algorithm = MD5.Create())
            {
                return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// The top capabilities of a plug-in by their NGScannerCapabilities name; others are not read.
        /// </summary>
        private static Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> readCapabilities(XmlElement root)
        {
            Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> capabilities = new Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability>();
            foreach (XmlElement node in root.SelectNodes("capability"))
            {
                GlobalEnumerations.NGScannerCapabilities id;
                if (Enum.TryParse(node.GetAttribute("id"), out id))
                    capabilities[id] = readCapability(node);
            }
            return capabilities;
        }

        private static Capability readCapability(XmlElement node)
        {
            Capability capability = new Capability() { ID = node.GetAttribute("id") };
            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "capability":
                        capability.Capabilities.Add(readCapability(child));
                        break;
                    case "attribute":
                        capability.Attributes.Add(new NGSolutionGlobals.Attribute() { ID = child.GetAttribute("id"), Value = child.InnerText });
                        break;
                    case "protocol":
                        capability.Protocols.Add(new Protocol() { ID = child.GetAttribute("id") });
                        break;
                }
            }
            return capability;
        }

        #endregion

        #region Parameter XML

        /// <summary>
        /// Reads a tree of group and parameter elements (the parameter XML of the preferences and of the plug-ins).
        /// </summary>
        public List<ParameterItem> ReadParameters(XmlNodeList parameterNodes)
        {
            List<ParameterItem> items = new List<ParameterItem>();
            foreach (XmlNode node in parameterNodes)
            {
                if (node.Name == "group")
                {
                    ParameterGroup group = new ParameterGroup();
                    group.Name = attribute(node, "name");
                    group.Title = attribute(node, "title");
                    group.UIType = attribute(node, "ui-type");
                    group.ShowTitle = attribute(node, "show-title") != "false";
                    group.Items = ReadParameters(node.ChildNodes);
                    items.Add(new ParameterItem() { Item = group, ItemType = GlobalEnumerations.NGItemTypes.Group });
                }
                else if (node.Name == "parameter")
                {
                    items.Add(new ParameterItem() { Item = readParameter(node), ItemType = GlobalEnumerations.NGItemTypes.Parameter });
                }
            }
            return items;
        }

        private Parameter readParameter(XmlNode node)
        {
            Parameter parameter = new Parameter();
            parameter.ID = attribute(node, "id");
            parameter.Title = attribute(node, "title");
            parameter.Name = attribute(node, "name") ?? parameter.Title;
            parameter.DataType = attribute(node, "data-type");
            parameter.ValueType = attribute(node, "value-type");
            parameter.UIType = attribute(node, "ui-type");
            parameter.Permission = attribute(node, "permission");
            parameter.IsRealParameter = attribute(node, "real") != "false";
            int number;
            if (int.TryParse(attribute(node, "min"), out number))
                parameter.SpinnerMin = number;
            if (int.TryParse(attribute(node, "max"), out number))
                parameter.SpinnerMax = number;
            if (int.TryParse(attribute(node, "step"), out number))
                parameter.SpinnerStep = number;
            foreach (XmlNode valueNode in node.SelectNodes("value"))
            {
                ParameterValue value = new ParameterValue(attribute(valueNode, "caption") ?? valueNode.InnerText, valueNode.InnerText);
                parameter.ParaValues[value.Value] = value;
            }
            string defaultValue = attribute(node, "default") ?? "";
            parameter.DefaultValue = parameter.ParaValues.ContainsKey(defaultValue) ? parameter.ParaValues[defaultValue] : new ParameterValue(defaultValue, defaultValue);
            parameter.SetCurrentValue(defaultValue);
            return parameter;
        }

        private static string attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        #endregion
    }
}
