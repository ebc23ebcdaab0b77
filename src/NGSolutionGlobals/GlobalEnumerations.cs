using System;
using System.Collections.Generic;
using System.Xml;

namespace NGSolutionGlobals
{
    public static class GlobalEnumerations
    {
        /// <summary>Host type (parameter 383) to the cable group it uses, from the Synapse meta file.</summary>
        public static Dictionary<int, string> HostTypeMapping()
        {
            Dictionary<int, string> mapping = new Dictionary<int, string>();
            XmlDocument meta = new XmlDocument();
            meta.Load(Paths.ResourceFilePath + @"\Synapse\SynapseBufferMeta.xml");
            foreach (XmlElement hostType in meta.SelectNodes("/synapse-meta/host-type"))
            {
                mapping[int.Parse(hostType.GetAttribute("value"))] = hostType.GetAttribute("group");
            }
            return mapping;
        }

        public enum ADFBufferType
        {
            ENHANCED,
            With_PrefixSuffix_AND_TransmitFirst
        }

        public enum ADFReturnCodes
        {
            DuplicateRuleName,
            InvalidConfigurationData,
            Success
        }

        public enum BarcodeProgrammingDefaultTypes
        {
            KeepUnspecified,
            ResetDefaults,
            RestoreFromSFDD
        }

        public enum CheckForUpdatesReturnCodes
        {
            Cancelled,
            CheckForUpdatesCancelled,
            CheckForUpdatesError,
            InternetError,
            Success,
            Successful,
            UnknownError
        }

        public enum CompatiblePluginVersionStates
        {
            DifferentFirmware_DifferentRSM,
            DifferentFirmware_SameRSM,
            NoFirmwareFile,
            SameFirmware_DifferentRSM,
            SameFirmware_SameRSM
        }

        public enum ConfigurationCompatibilities
        {
            Compatible,
            CompatibleUpgradable,
            Different_Primary_Model_not_Upgradable,
            Different_Will_be_Uploaded,
            Incompatible,
            Same_Will_be_Uploaded,
            SimilarButNeedsUpdate
        }

        public enum DataFormattingSettings
        {
            ADF_ADVANCED,
            ADF_CARRIAGE_RETURN,
            ADF_FREE_FORM,
            ADF_NONE,
            ADF_TAB,
            Advanced,
            DEFAULT,
            DataFormat,
            Destructive,
            Enter,
            FactoryDefaults,
            FormattedUDI,
            KEEP_EDITED_BUFFER,
            MDFOff,
            NotSelected,
            Prefix,
            RULE_SET,
            RULE_SET_ENHANCED,
            RawOrDefault,
            Suffix,
            Tab,
            UDIOff,
            UDI_KEEP_EDITED_BUFFER,
            UnDecodableUDI
        }

        public enum DriverStates
        {
            NotFound,
            Ok,
            Outdated,
            Updated
        }

        public enum EConfigurationProtocols
        {
            ADSTECH_CONFIGURATION,
            ADSTECH_XML,
            CONFIGFILE,
            HEX,
            NG_CONFIG_SECURE,
            SPCI_CONFIGURATION,
            ssi_21
        }

        public enum FileTypes
        {
            ADFFile,
            ADFLIBFile,
            CONF,
            CONFIG,
            CompatibilityFile,
            Config,
            Configuration,
            NG1000Script,
            OperatorLockdown,
            Plugin,
            SCANNER_CONFIG,
            SDF,
            SMSPackage,
            STAT,
            Scan2Configuration,
            Scan2FlexiScript,
            Scan2PlugInConfiguration,
            ScannerConfigurationFile,
            ScannerPluginFile,
            ScannerSFDPackageFile,
            ScannerSMSPackageFile,
            ScannerStagingMachineUsbFile,
            ScannerStatisticFile,
            SFD_FILE = Scan2PlugInConfiguration,
            SFDCONFIG = Scan2PlugInConfiguration,
            STATISTICS = Scan2Configuration
        }

        public enum FirmwareCompareReturnCodes
        {
            INVALID_FIRMWARE_INPUT,
            NEWER_FIRMWARE_DETECTED,
            OK,
            OLDER_FIRMWARE_DETECTED,
            Error = INVALID_FIRMWARE_INPUT,
            FirmwareIdentical = OK,
            Harmful = NEWER_FIRMWARE_DETECTED,
            SrcNewer = NEWER_FIRMWARE_DETECTED,
            WrongType = INVALID_FIRMWARE_INPUT
        }

        public enum FirmwareDownloadCapabilities
        {
            CFE,
            COMBINEDCFE,
            IncompatibleReader,
            NA,
            PatchApply,
            PatchScript,
            SPCI,
            SnapIn,
            Unknown,
            UsingUpgradeConfigurationBarcode,
            UsingUpgradeConfigurationBarcodeInApplicationMode
        }

        public enum IOReturnCodes
        {
            ACCESS_DENIED,
            ACCESS_RIGHTS_ERROR,
            AccessDenied,
            Corrupted,
            DiscontinuedPlugin,
            DiskFull,
            ERROR,
            Error,
            ErrorImportPlugin,
            ErrorVersionCheckFailed,
            FAIL_FILE_CREATE_ERROR,
            FILE_DELETED_WITH_WARNING,
            FILE_EXITS_WARNING,
            FILE_IN_USE,
            FILE_NOT_FOUND,
            FileError,
            FileExist,
            FileInUse,
            FileInvaid,
            FileNotFound,
            FileToBigForDisk,
            INVALID_PATH,
            InUse,
            Invalid,
            InvalidArguments,
            InvalidData,
            InvalidPath,
            NOT_ENOUGH_SPACE,
            NO_DISK_SPACE,
            NoSpace,
            OverwriteDenied,
            ProcessUsing,
            READONLY,
            ReadingFailed,
            SUCCESS_SHOW_PLUGIN_LIST,
            ScannerNotConnected,
            Success,
            SystemRestartRequested,
            UNEXPECTED_ERROR,
            VersionMismatch,
            WritingFailed,
            BBCVERSIONINCOMPATIBLEWITHTHEAPPLICATION = VersionMismatch,
            Discontinued = DiscontinuedPlugin,
            Found = Success,
            NoError = Success,
            OK = Success,
            PluginDiscontinued = DiscontinuedPlugin,
            SUCCESS = Success,
            Saved = Success
        }

        public enum IncompatibleMDFInfo
        {
            Firmware,
            MDFCode,
            MDFEngine,
            MDFVersion,
            PlugIn
        }

        public enum InstallStates
        {
            Cancelled,
            Error,
            InProgress,
            Success
        }

        public enum NGImageType
        {
            XML
        }

        public enum NGItemTypes
        {
            Group,
            Parameter,
            Property,
            PARAMETER = Parameter,
            PARAM_GROUP = Group
        }

        public enum NGPluginTypes
        {
            Invalid,
            Standard,
            Custom
        }

        public enum NGScannerCapabilities
        {
            ADF,
            METRICS,
            PARAMETER,
            TRIGGER,
            communicationModes
        }

        public enum PluginStates
        {
            AVAILABLE,
            AVAIL_BUT_NOT_USED,
            Beta,
            COOKOFF,
            DEPRECATED,
            Discontinued,
            DiscontinuedSubsequently,
            InProgress,
            NEWLYINTRODUCED,
            NONE,
            NOT_AVAIL_BUT_USED,
            NOT_AVAIL_NOT_USED,
            NotExists,
            NotInstalled,
            NotReleased,
            NotonFile,
            Released,
            TooOld,
            UpdateAvailable,
            Compatible = AVAILABLE,
            UpToDate = AVAILABLE,
            Upgradeable = DEPRECATED
        }

        public enum PrefixSuffixSettings
        {
            CONCATENATION,
            CR_TO_ENTER,
            CR_TO_TAB,
            DisableADF,
            DisablePrefix,
            DisablePrefixAndSuffix1,
            DisablePrefixAndSuffix2,
            DisableSuffix,
            DisableSuffix1,
            DisableSuffix1AndSuffix2,
            DisableSuffix2,
            ENTER_TO_CR,
            ENTER_TO_CR_ENTER,
            ENTER_TO_TAB,
            INVALID,
            NONE,
            TAB_TO_CR,
            TAB_TO_ENTER,
            UsePrefixAndSuffixADF
        }

        public enum RSMScannerStates
        {
            BT_Discovery,
            BT_Warning,
            Beep_Green_LED_On__Red_LED_Fast_Blink,
            Busy,
            Communicating,
            Communication_Error,
            Connected,
            DFUDeviceArrived,
            Default,
            DeviceVisible,
            ErrorConnecting_Bluetooth,
            ErrorConnecting_Cable,
            Error_Applying
        }

        public enum ReportTypes
        {
            BiopticFlashDriveChecklist,
            BiopticFlshDriveCheckList,
            CradlePairingBarcodeReport,
            DefaultsBarcodeReport,
            FactoryMode_MDFreport,
            HIDProfileSlave,
            ModeChangeBarcodeReport,
            PAIRINGCRADLEBARCODE,
            PAIRINGHIDPSLAVEBARCODE,
            PairingBarcodeReport,
            RebootScannerBarcodeReport,
            SERIALPROFILEMASTERBARCODE,
            SERIALPROFILESLAVEBARCODE,
            SMSLoadingInstructions,
            SPCIBarcodeReport,
            SampleBarcode,
            ScanVaultFlashDriveChecklist,
            SerialProfileMaster,
            SerialProfileSlave,
            TRIGGERBARCODEADF,
            TRIGGERBARCODHHP,
            TriggerBarcodeReport,
            TriggerBarcodeReport_MDF,
            USBCOMMBARCODEGENERATOR,
            USBCOMMBarcodeReport
        }

        public enum SMSPackageStates
        {
            FILE_NOT_FOUND,
            NO_ERROR,
            PLUGIN_DISCONTINUED,
            PLUGIN_NOT_FOUND,
            PackageStatusOK,
            PkgDiscontinuedPluginBelow,
            PkgPluginMissing,
            UserTerminatedPluginInstallationAndSystemRestart
        }

        public static class ScanToneParameterOptions
        {
            public static readonly string[] ALL_VALUES = { DEPENDENT_PARAMETER, DEPENDENT_PARAMETER_VALUE, ERASE_PARAMETER, FILE_HEADER_REGEX, FILE_SIZE, STATUS_PARAMETER };

            public const string DEPENDENT_PARAMETER = "DEPENDENT_PARAMETER";

            public const string DEPENDENT_PARAMETER_VALUE = "DEPENDENT_PARAMETER_VALUE";

            public const string ERASE_PARAMETER = "ERASE_PARAMETER";

            public const string FILE_HEADER_REGEX = "FILE_HEADER_REGEX";

            public const string FILE_SIZE = "FILE_SIZE";

            public const string STATUS_PARAMETER = "STATUS_PARAMETER";
        }

        public enum ScanToneStates
        {
            FILE_READ_ERROR,
            LARGE_FILE,
            SET_OKAY,
            UNKNOWN_ERROR,
            WRONG_FORMAT
        }

        public enum ScannerActivities
        {
            DOWNLOADFIRMWARECANCELLING
        }

        public enum ScannerCommunicationMode
        {
            USBIBMHID,
            USBIBMSSI
        }

        public enum ScannerObjectStates
        {
            ADFProcessingError,
            BBCFileVersionIncompatible,
            CORRUPTED,
            ERROR,
            FILE_NOT_AVAILABLE,
            FLEXI_SCRIPT_PROCESSING_FAILED,
            FileCorrupt,
            FileNotFound,
            INVALID_FILE,
            InvalidBufferFormat,
            MDFProcessingError,
            ModelNotSupported,
            NOT_FOUND,
            NULL_POINTER_EXCEPTION,
            NewlyIntroduced,
            NotAvailable,
            OBJECT_NULL,
            OK,
            PARAM_PROCESSING_FAILED,
            PARAM_RETREVE_FAILED,
            PLUGIN_READ_FAILED,
            PluginNotAvailable,
            RAW_CONFIG_DATA_INVALID,
            READ_FROM_BUFFER,
            ReadDataError,
            SCANNERSTATE_INVALID_PARAMETERS,
            SCANNERSTATE_INVALID_PLUGIN,
            SCANNER_READ_FROM_NG,
            STATISTICS_NOT_SUPPORTED,
            SUCCESS,
            SYNAPSE_BUFFER_DECODING_FAILED,
            UnSupported,
            UnknownScanner,
            Connected = OK,
            SCANNER_READ_NG = OK
        }

        public enum ScannerPluginFileTypes
        {
            CFE,
            EntryPoint
        }

        public static class SlowestDecodeImageConfigFileOptions
        {
            public const string SLOWEST_DECODE_IMAGE_CODETYPE_COUNT = "SLOWEST_DECODE_IMAGE_CODETYPE_COUNT";
        }

        public enum StatDataTypes
        {
            Counter,
            DynamicDowntime,
            DynamicEvents,
            DynamicString,
            DynamicStringMax
        }

        public enum StatSlowestDecodeImageStates
        {
            NoImage,
            Oversized,
            ValidImage
        }

        public enum UDIFieldCategory
        {
            DATA_FIELD,
            CUSTOMIZABLE_FIELD,
            SEPERATOR_FIELD
        }

        public enum UDIFieldType
        {
            DateField,
            GRAI,
            PAUSE
        }

        public enum WebDownloadStates
        {
            DownloadCancelled,
            DownloadComplete,
            DownloadFailed,
            DownloadStarted,
            Success
        }

        public enum WebUpdateCompleteReturnCodes
        {
            WU_INTERNET_CONNECTION_ERROR,
            WU_SUCCESS
        }

        public enum WebUpdateFileTypes
        {
            All,
            AppUpdate,
            PlugInsInstallation,
            PlugInsInstallationAndUpdate,
            PlugInsUpdate,
            PluginsByModel,
            PluginsByModelAndFirmware,
            RestoreBackup,
            ScannerPlugIn,
            WU_APP_UPDATE_FILE,
            WU_LANG_PACK,
            WU_NEW_PLUGIN,
            WU_UPDATE_PLUGIN,
            Application = AppUpdate,
            PlugIn = PlugInsInstallationAndUpdate,
            PluginsByFamily = PlugInsInstallation
        }

        public enum WebUpdateStages
        {
            WU_COMPLETED,
            WU_CONNECTING_TO_INTERNET,
            WU_CONNECTING_TO_UPDATE_SERVER,
            WU_DOWNLOADING_FILES,
            WU_DOWNLOADING_UPDATE_INFORMATION,
            WU_INSTALLATION_COMPLETED,
            WU_INSTALLING_UPDATES,
            WU_NOT_RUNNING,
            WU_RESTARTNG_WEBUPDATE,
            WU_TRANSFORMING_UPDATE_INFORMATION
        }

        public enum ImageTypes
        {
        }

        public enum LS2208ScannerTypes
        {
            BCode,
            TFASTCode
        }

        public enum ScannerPluginStatuses
        {
            Supported,
            PartialSupport
        }

        public static class BTState
        {
            public const int HOST = 1;

            public const int DIRECT = 2;
        }
    }
}
