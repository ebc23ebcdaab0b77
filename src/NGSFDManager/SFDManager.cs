using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NGSMSPackage;
using NGSolutionGlobals;

namespace NGSFDManager
{
    // Staging packages. A package file (.sfdpkg) is a package file of SMSPackageManager holding the rules that have a
    // plug-in, each with its configuration: its own, or the defaults the caller saved for it.
    // The staging folder of a flash drive is <drive><GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH>. It holds
    // Package.sfd (the package.xml of the package, without saved defaults) and for each rule the folder
    // Staging_Files-<device name> with the rule's configuration as <device name>.STGCFG (its metadata given an empty
    // <serial-number/> where it has none, as the files that the scanners write there name theirs) and, when the rule updates the
    // firmware, the firmware files of its plug-in.
    public class SFDManager
    {
        private const string PackageFile = "Package.sfd";
        private const string DeviceFolderPrefix = "Staging_Files-";
        private const string ConfigurationExtension = ".STGCFG";

        private static SFDManager _manager;
        private SMSPackage _smsPackage;
        private ISFDApplicationManagerHelper _applicationManagerHelper;

        private SFDManager(SMSPackage smsPackage, ISFDApplicationManagerHelper applicationManagerHelper)
        {
            _smsPackage = smsPackage;
            _applicationManagerHelper = applicationManagerHelper;
        }

        /// <summary>
        /// The manager; packages it opens take the defaults of new rules from the package given.
        /// </summary>
        public static SFDManager GetManager(SMSPackage smsPackage, ISFDApplicationManagerHelper applicationManagerHelper)
        {
            if (_manager == null)
            {
                _manager = new SFDManager(smsPackage, applicationManagerHelper);
            }
            return _manager;
        }

        /// <summary>
        /// The package of a file (NO_ERROR), each rule's PluginFilename the full path of the plug-in it carries;
        /// FILE_NOT_FOUND when the file cannot be read.
        /// </summary>
        public SMSPackage GetSDFPackage(string filePath)
        {
            SMSPackage package;
            if (!SMSPackageManager.ReadPackage(filePath, _smsPackage.GlobalData, out package))
                return package;
            foreach (SMSRule rule in package.Rules.Where(r => r.PluginFilename != null))
            {
                rule.PluginFilename = package.ExtractedFilePath + "\\" + package.GlobalData.PluginFolder + "\\" + rule.PluginFilename;
            }
            package.Status = GlobalEnumerations.SMSPackageStates.NO_ERROR;
            return package;
        }

        /// <summary>
        /// FileNotFound when the drive has no staging folder, FileExist when it holds this package (saving updates it),
        /// FILE_EXITS_WARNING when it holds something else (saving replaces it).
        /// </summary>
        public static GlobalEnumerations.IOReturnCodes IsSDFFolderExist(SMSPackage package, string folderPath)
        {
            string stagingFolder = folderPath + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH;
            if (!Directory.Exists(stagingFolder))
                return GlobalEnumerations.IOReturnCodes.FileNotFound;
            return isOnDrive(package, stagingFolder) ? GlobalEnumerations.IOReturnCodes.FileExist : GlobalEnumerations.IOReturnCodes.FILE_EXITS_WARNING;
        }

        /// <summary>
        /// Writes the package into the staging folder of a drive: over the files there when they are of this package,
        /// else into an emptied folder. Corrupted when a firmware file does not match its plug-in's metadata.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSFDPackage(SMSPackage package, string folderName, Dictionary<int, string> savedScannerList)
        {
            string stagingFolder = folderName + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH;
            try
            {
                if (Directory.Exists(stagingFolder) && !isOnDrive(package, stagingFolder))
                    Directory.Delete(stagingFolder, true);
                foreach (SMSRule rule in stagedRules(package))
                {
                    string deviceFolder = stagingFolder + "\\" + DeviceFolderPrefix + rule.DeviceName;
                    Directory.CreateDirectory(deviceFolder);
                    string configuration = SMSPackageManager.ConfigurationOf(rule, savedScannerList);
                    if (configuration != null)
                    {
                        XDocument device = XDocument.Load(configuration, LoadOptions.PreserveWhitespace);
                        XElement metadata = device.Root.Element("metadata");
                        if (metadata.Element("serial-number") == null)
                            metadata.Add(new XElement("serial-number"));
                        device.Save(deviceFolder + "\\" + rule.DeviceName + ConfigurationExtension, SaveOptions.DisableFormatting);
                    }
                    if (rule.EnableFirmwareDownload && !copyFirmware(rule.Plugin, deviceFolder))
                        return GlobalEnumerations.IOReturnCodes.Corrupted;
                }
                File.WriteAllText(stagingFolder + "\\" + PackageFile, describe(package));
                return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (Exception)
            {
                return GlobalEnumerations.IOReturnCodes.WritingFailed;
            }
        }

        /// <summary>
        /// Writes the package file; the package takes its name.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSFDPackageToFile(SMSPackage package, string fileName, Dictionary<int, string> savedScannerList)
        {
            GlobalEnumerations.IOReturnCodes result = SMSPackageManager.WritePackage(package, stagedRules(package), fileName, savedScannerList);
            if (result == GlobalEnumerations.IOReturnCodes.Success)
                package.Filename = fileName;
            return result;
        }

        /// <summary>
        /// Copies the firmware files of a plug-in, each checked against the hash its plug-in's metadata gives.
        /// </summary>
        private bool copyFirmware(ScannerPlugInVersion plugin, string deviceFolder)
        {
            MetadataInformation metadata = _applicationManagerHelper.ReadMetadataDatInfo(SMSPackageManager.PluginFile(plugin.FullNameEx));
            foreach (string firmware in plugin.FilePaths.Values)
            {
                FileInfo file = new FileInfo(firmware);
                string hash;
                if (!file.Exists || !metadata.FirmwareHashes.TryGetValue(file.Name, out hash) || !_applicationManagerHelper.IsFirmwareFileValid(file, hash))
                    return false;
                file.CopyTo(deviceFolder + "\\" + file.Name, true);
            }
            return true;
        }

        private static List<SMSRule> stagedRules(SMSPackage package)
        {
            return package.Rules.Where(r => r.Plugin != null && r.Plugin.IsAvailable).ToList();
        }

        private static string describe(SMSPackage package)
        {
            return SMSPackageManager.Describe(package, stagedRules(package), null).ToString();
        }

        private static bool isOnDrive(SMSPackage package, string stagingFolder)
        {
            string packageFile = stagingFolder + "\\" + PackageFile;
            return File.Exists(packageFile) && File.ReadAllText(packageFile) == describe(package);
        }
    }
}
