using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using NGSolutionGlobals;

namespace NGSMSPackage
{
    // SMS packages. A package file (.smspkg; a staging package, .sfdpkg, alike) is a zip archive:
    //   package.xml
    //     <sms-package version name event-on-package-download log-enabled log-path log-file-size>
    //       <notes/> <execution-mode caption="...">value</execution-mode> <log-method caption="...">value</log-method>
    //       <rule id device-name plug-in [plug-in-file] [configuration] configure-scanner disable-parameter-barcodes
    //             firmware-download logging on-service-start on-scanner-connect on-date-time date-time>
    //         <management-protocol caption="...">value</management-protocol> <recurrent-pattern caption="...">value</recurrent-pattern>
    //       </rule>...
    //     </sms-package>
    //   <plug-in folder>/<plug-in-file>            the plug-in of a rule, a copy of the library's file
    //   Configurations/<rule id>/<configuration>   the configuration file a rule loads
    // SMS\SMSDataDef.xml gives a new package its values.
    public class SMSPackageManager
    {
        /// <summary>
        /// Entry and folder names inside the archive. ReadPackage and WritePackage must agree on
        /// them, or a written package cannot be read back.
        /// </summary>
        private const string PackageEntry = "package.xml";
        private const string ConfigurationFolder = "Configurations";

        /// <summary>
        /// There is one manager per process. Only the first GetManager call loads a definition
        /// file; later calls get that manager whatever file they name.
        /// </summary>
        private static SMSPackageManager _manager;
        private XElement _dataDefinition;

        private SMSPackageManager(string smsDataDefinitionFile)
        {
            // A missing or malformed definition file throws here, and _manager stays null, so the
            // next GetManager call tries again.
            _dataDefinition = load(smsDataDefinitionFile);
        }

        public static SMSPackageManager GetManager(string smsDataDefinitionFile)
        {
            if (_manager == null)
            {
                _manager = new SMSPackageManager(smsDataDefinitionFile);
            }
            return _manager;
        }

        /// <summary>
        /// A new package with one rule, as the definition file gives it.
        /// </summary>
        public SMSPackage GetSMSPackage()
        {
            // String attributes missing from the definition give null, but log-file-size must be
            // present and an integer, or the (int) cast throws.
            SMSPackage package = new SMSPackage()
            {
                Name = (string)_dataDefinition.Attribute("name"),
                Version = (string)_dataDefinition.Attribute("version"),
                LogPath = (string)_dataDefinition.Attribute("log-path"),
                LogFileSize = (int)_dataDefinition.Attribute("log-file-size"),
                ExecutionMode = readValue(_dataDefinition.Element("execution-mode")),
                LogMethod = readValue(_dataDefinition.Element("log-method")),
                GlobalData = new SMSGlobalData()
                {
                    PluginFolder = (string)_dataDefinition.Attribute("plugin-folder"),
                    DeviceName = (string)_dataDefinition.Attribute("device-name"),
                    ManagementProtocol = readValue(_dataDefinition.Element("management-protocol")),
                    RecurrentPattern = readValue(_dataDefinition.Element("recurrent-pattern"))
                },
                Status = GlobalEnumerations.SMSPackageStates.PackageStatusOK
            };
            SMSRule rule;
            package.AddNewRule(out rule);
            return package;
        }

        /// <summary>
        /// The package of a file (PackageStatusOK), or FILE_NOT_FOUND when the file cannot be read.
        /// </summary>
        public SMSPackage GetSMSPackage(string filePath)
        {
            SMSPackage package;
            // A default package is built only for its global data, so the plug-in folder, device
            // name, protocol and pattern come from the definition file. Status is set here on
            // success; on failure it stays FILE_NOT_FOUND.
            if (ReadPackage(filePath, GetSMSPackage().GlobalData, out package))
                package.Status = GlobalEnumerations.SMSPackageStates.PackageStatusOK;
            return package;
        }

        /// <summary>
        /// Writes the package, its plug-ins and configurations to its Filename.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSMSPackage(SMSPackage package)
        {
            // With no configurations given, each rule's own configuration file is packed.
            return WritePackage(package, package.Rules, package.Filename, null);
        }

        #region Package file

        /// <summary>
        /// Unpacks a package file into a new folder of Paths.Temp and reads it; a new rule takes its defaults from
        /// the global data given. False (and an empty package, status FILE_NOT_FOUND) when the file cannot be read.
        /// </summary>
        internal static bool ReadPackage(string filePath, SMSGlobalData defaults, out SMSPackage package)
        {
            package = new SMSPackage() { Filename = filePath, Status = GlobalEnumerations.SMSPackageStates.FILE_NOT_FOUND };
            try
            {
                // Every read gets a fresh folder, so packages opened together do not overwrite
                // each other's files. It is not removed here, because the rules' configuration
                // paths and packed plug-ins point into it.
                string folder = Paths.Temp + "\\" + Guid.NewGuid().ToString("N");
                // Any failure from here on ends in the catch with the empty package: a missing or
                // non-zip file, no package.xml, or a required attribute missing or malformed.
                // Extracted files stay behind.
                ZipFile.ExtractToDirectory(filePath, folder);
                XElement root = load(folder + "\\" + PackageEntry);
                // package.xml carries no plug-in folder, device name, protocol or pattern at
                // package level, so these come from defaults. Only EventOnPackageDownload is read
                // from the file.
                SMSPackage read = new SMSPackage()
                {
                    Filename = filePath,
                    ExtractedFilePath = folder,
                    Name = (string)root.Attribute("name"),
                    Version = (string)root.Attribute("version"),
                    Notes = (string)root.Element("notes"),
                    ExecutionMode = readValue(root.Element("execution-mode")),
                    EnableLogging = (bool)root.Attribute("log-enabled"),
                    LogPath = (string)root.Attribute("log-path"),
                    LogFileSize = (int)root.Attribute("log-file-size"),
                    LogMethod = readValue(root.Element("log-method")),
                    GlobalData = new SMSGlobalData()
                    {
                        PluginFolder = defaults.PluginFolder,
                        DeviceName = defaults.DeviceName,
                        ManagementProtocol = defaults.ManagementProtocol,
                        RecurrentPattern = defaults.RecurrentPattern,
                        EventOnPackageDownload = (bool)root.Attribute("event-on-package-download")
                    }
                };
                foreach (XElement rule in root.Elements("rule"))
                {
                    read.Rules.Add(readRule(rule, read));
                }
                package = read;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static SMSRule readRule(XElement node, SMSPackage package)
        {
            // id, the flags and date-time are required, while plug-in-file and configuration may
            // be absent and give null. With id 3 and configuration a.xml, the source is
            // <folder>\Configurations\3\a.xml, the entry WritePackage made.
            string configuration = (string)node.Attribute("configuration");
            return new SMSRule()
            {
                Id = (int)node.Attribute("id"),
                DeviceName = (string)node.Attribute("device-name"),
                GlobalData = package.GlobalData,
                PluginFullname = (string)node.Attribute("plug-in"),
                PluginFilename = (string)node.Attribute("plug-in-file"),
                ConfigFileSource = configuration == null ? null : package.ExtractedFilePath + "\\" + ConfigurationFolder + "\\" + (string)node.Attribute("id") + "\\" + configuration,
                EnableConfigureScanner = (bool)node.Attribute("configure-scanner"),
                DisableParameterBarcodeScanning = (bool)node.Attribute("disable-parameter-barcodes"),
                EnableFirmwareDownload = (bool)node.Attribute("firmware-download"),
                EnableLogging = (bool)node.Attribute("logging"),
                EventOnServiceStart = (bool)node.Attribute("on-service-start"),
                EventOnScannerConnect = (bool)node.Attribute("on-scanner-connect"),
                EventOnDateTime = (bool)node.Attribute("on-date-time"),
                OnDateTimeComplete = (DateTime)node.Attribute("date-time"),
                ManagementProtocol = readValue(node.Element("management-protocol")),
                RecurrentPattern = readValue(node.Element("recurrent-pattern"))
            };
        }

        /// <summary>
        /// Writes a package file holding the rules given, each with its plug-in and configuration.
        /// WritingFailed when a file cannot be read or written.
        /// </summary>
        internal static GlobalEnumerations.IOReturnCodes WritePackage(SMSPackage package, List<SMSRule> rules, string fileName, Dictionary<int, string> configurations)
        {
            try
            {
                // File.Create replaces an existing file, and a failure part way leaves an
                // incomplete archive at fileName.
                using (ZipArchive archive = new ZipArchive(File.Create(fileName), ZipArchiveMode.Create))
                {
                    // Rules sharing a plug-in add it once. Plug-ins whose file is missing are left
                    // out, and describeRule then writes no plug-in-file for them.
                    foreach (string plugin in rules.Select(r => pluginFileOf(package, r)).Distinct().Where(File.Exists))
                    {
                        // This entry is read back from the extracted folder under
                        // GlobalData.PluginFolder. ReadPackage takes that folder from the
                        // definition file, so it must match the one written here.
                        archive.CreateEntryFromFile(plugin, package.GlobalData.PluginFolder + "/" + Path.GetFileName(plugin));
                    }
                    foreach (SMSRule rule in rules)
                    {
                        // A configuration given for the rule's id wins. With none, the rule's own
                        // file is used only when it configures the scanner.
                        string configuration = ConfigurationOf(rule, configurations);
                        if (configuration != null)
                            archive.CreateEntryFromFile(configuration, ConfigurationFolder + "/" + rule.Id + "/" + Path.GetFileName(configuration));
                    }
                    // In Create mode only one entry can be open at a time, so this stream is
                    // closed before the archive is.
                    using (Stream entry = archive.CreateEntry(PackageEntry).Open())
                    {
                        Describe(package, rules, configurations).Save(entry);
                    }
                }
                return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (Exception)
            {
                return GlobalEnumerations.IOReturnCodes.WritingFailed;
            }
        }

        /// <summary>
        /// The package.xml of a package file holding the rules given.
        /// </summary>
        internal static XElement Describe(SMSPackage package, List<SMSRule> rules, Dictionary<int, string> configurations)
        {
            // XAttribute throws on a null value, so a package without a version, name or log path
            // fails to save with WritingFailed. Null notes are written as an empty element and
            // read back as an empty string.
            return new XElement("sms-package",
                new XAttribute("version", package.Version),
                new XAttribute("name", package.Name),
                new XAttribute("event-on-package-download", package.GlobalData.EventOnPackageDownload),
                new XAttribute("log-enabled", package.EnableLogging),
                new XAttribute("log-path", package.LogPath),
                new XAttribute("log-file-size", package.LogFileSize),
                new XElement("notes", package.Notes),
                writeValue("execution-mode", package.ExecutionMode),
                writeValue("log-method", package.LogMethod),
                rules.Select(rule => describeRule(package, rule, configurations)));
        }

        private static XElement describeRule(SMSPackage package, SMSRule rule, Dictionary<int, string> configurations)
        {
            string plugin = pluginFileOf(package, rule);
            string configuration = ConfigurationOf(rule, configurations);
            // A null device name fails the save the same way. plug-in is always written, empty
            // when no plug-in is known. plug-in-file and configuration are written under the same
            // conditions that add their entries, so each names a file in the archive.
            return new XElement("rule",
                new XAttribute("id", rule.Id),
                new XAttribute("device-name", rule.DeviceName),
                new XAttribute("plug-in", pluginFullname(rule) ?? ""),
                File.Exists(plugin) ? new XAttribute("plug-in-file", Path.GetFileName(plugin)) : null,
                configuration == null ? null : new XAttribute("configuration", Path.GetFileName(configuration)),
                new XAttribute("configure-scanner", rule.EnableConfigureScanner),
                new XAttribute("disable-parameter-barcodes", rule.DisableParameterBarcodeScanning),
                new XAttribute("firmware-download", rule.EnableFirmwareDownload),
                new XAttribute("logging", rule.EnableLogging),
                new XAttribute("on-service-start", rule.EventOnServiceStart),
                new XAttribute("on-scanner-connect", rule.EventOnScannerConnect),
                new XAttribute("on-date-time", rule.EventOnDateTime),
                new XAttribute("date-time", rule.OnDateTimeComplete),
                writeValue("management-protocol", rule.ManagementProtocol),
                writeValue("recurrent-pattern", rule.RecurrentPattern));
        }

        /// <summary>
        /// The configuration file of a rule: the one saved for it, else its own when it configures the scanners.
        /// </summary>
        internal static string ConfigurationOf(SMSRule rule, Dictionary<int, string> configurations)
        {
            string saved;
            // A saved entry is returned as it is, even null, whether or not the rule configures
            // the scanner.
            if (configurations != null && configurations.TryGetValue(rule.Id, out saved))
                return saved;
            return rule.EnableConfigureScanner && !string.IsNullOrEmpty(rule.ConfigFileSource) ? rule.ConfigFileSource : null;
        }

        /// <summary>
        /// The plug-in of a rule: the one chosen, else the one its package file named.
        /// </summary>
        private static string pluginFullname(SMSRule rule)
        {
            // A chosen plug-in that is not available falls back to the name read from the package
            // file.
            return rule.Plugin != null && rule.Plugin.IsAvailable ? rule.Plugin.FullNameEx : rule.PluginFullname;
        }

        /// <summary>
        /// The plug-in file of a rule: the library's, else the copy its opened package carries
        /// (a plug-in-file name in the package's plug-in folder; a staging package's rules hold its full path).
        /// </summary>
        private static string pluginFileOf(SMSPackage package, SMSRule rule)
        {
            string plugin = PluginFile(pluginFullname(rule));
            // The library file is used when it exists, when the package carries no copy, or when a
            // different plug-in was chosen, since the packed copy is then of the wrong plug-in.
            // The path returned may not exist, and callers check.
            if (File.Exists(plugin) || rule.PluginFilename == null || pluginFullname(rule) != rule.PluginFullname)
                return plugin;
            // Path.Combine returns PluginFilename unchanged when it is a full path, which is how a
            // staging package's rules point at their files. Otherwise the result is, e.g.,
            // <folder>\<PluginFolder>\p.scnplg.
            return Path.Combine(package.ExtractedFilePath + "\\" + package.GlobalData.PluginFolder, rule.PluginFilename);
        }

        /// <summary>
        /// A plug-in's file in the plug-in library.
        /// </summary>
        internal static string PluginFile(string pluginFullname)
        {
            // A full name X gives <ApplicationData>\Plug-ins\X.scnplg.
            return Paths.ApplicationData + "\\Plug-ins\\" + pluginFullname + ".scnplg";
        }

        private static ParameterValue readValue(XElement node)
        {
            // A missing element gives null, and a missing caption gives a null caption.
            return node == null ? null : new ParameterValue((string)node.Attribute("caption"), node.Value);
        }

        private static XElement writeValue(string name, ParameterValue value)
        {
            // No element is written when there is no value, so readValue returns null for it
            // again. A null caption is written as an empty one.
            return value == null || value.Value == null ? null : new XElement(name, new XAttribute("caption", value.Caption ?? ""), value.Value);
        }

        private static XElement load(string file)
        {
            using (Stream stream = File.OpenRead(file))
            {
                return XElement.Load(stream);
            }
        }

        #endregion
    }
}
