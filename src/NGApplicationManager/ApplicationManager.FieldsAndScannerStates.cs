/*
 * Signals RSM scanner states through beeper and LED code sequences, queries and writes scanner
 * attributes, checks whether a group of scanners can share one plugin, and loads and saves SMS
 * packages. Discovery events go to rsmControl_ScannersFound, which starts a background signalling
 * thread for each scanner through SetRSMScannerStateAsync. Each thread ends in ScannerFlashBeep,
 * which translates the codes for some models before calling RSMControl.ControlBeeperLED. The
 * attribute helpers parse the XML that RSMControl.GetScannerAttributes returns. The SMS package
 * methods pass packages through smsPackageManager, import plugins the package carries, and record
 * each file in the recent file list.
 */
#region "Using directives"
using System;
using System.Collections.Concurrent;
using NGSolutionGlobals;
using System.Collections.Generic;
using NGWebServiceManager;
using System.Windows;
using NGApplicationManager.Properties;
using NGSFDManager;
using NGSMSPackage;
using System.Xml;
using System.Linq;
using System.Net;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using NGScannerCommunication;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Threading;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NGStatistics;
#endregion "Using directives"

#region "Namespace"
namespace NGApplicationManager
#endregion "Namespace"
{
    #region "Class"
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    #endregion "Class"
    {
        #region "Fields"
        /// <summary>
        /// Rises by one per discovery event, not per scanner, so a single event that finds three
        /// scanners still adds only one.
        /// </summary>
        private int sessionConnectedScanner = 0; //how many times devices are scanned

        /// <summary>
        /// Maps each RSM action name string to its numeric code for the LS4278 model. The
        /// collection initializer calls Add, so two keys whose strings are equal would throw when
        /// the type is initialized.
        /// </summary>
        private static Dictionary<string, int> BeeperLEDCodesLS4278 = new Dictionary<string, int>
        {
            { GlobalStrings.Misc_RSM_Action_Code_Beep_2,  185},
            { GlobalStrings.Misc_RSM_Action_Code_Beep_1, 170},
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On, 270 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_Off, 271 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_LED_On, 280 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_LED_Off, 281 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On, 290 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_Off, 291 },
            { GlobalStrings.Misc_RSM_Action_Code_Beep_1__Green_LED_On, 310 },
            { GlobalStrings.Misc_RSM_Action_Code_Beep_1_Fast_Green_LED_Blink, 375 },
            { GlobalStrings.Misc_RSM_Action_Code_Low_Mid_Hi_Beep__Slow_Green_LED_Blink, 320 },
            { GlobalStrings.Misc_RSM_Action_Code_Slow_Green_LED_Blink, 411 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Very_Fast, 440 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Fast, 441 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Mid, 442 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Slow, 443 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Off, 444 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_Blink_Very_Fast, 540 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_Blink_Fast, 541 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_Blink_Mid, 542 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_Blink_Slow, 543 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_Blink_Off, 544 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_And_Red_Blink_Very_Fast, 740 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_And_Red_Blink_Fast, 741 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_And_Red_Blink_Mid, 742 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_And_Red_Blink_Slow, 743 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_And_Red_Blink_Off, 744 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_Blink_Very_Fast, 840 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_Blink_Fast, 841 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_Blink_Mid, 842 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_Blink_Slow, 843 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_Blink_Off, 844 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Fast, 941 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Mid, 942 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Slow, 943 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Off, 944 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Fast, 1041 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Mid, 1042 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Slow, 1043 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Off, 1044 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Fast, 1141 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Mid, 1142 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Slow, 1143 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Off, 1144 },
            {GlobalStrings.Misc_RSM_Action_Code_Slow_Red_LED_Blink, 545 }
        };

        /// <summary>
        /// The same kind of name-to-code table for the LS3578, with a smaller set of actions. An
        /// action that has no entry here has no LS3578 code in this table.
        /// </summary>
        private static Dictionary<string, int> BeeperLEDCodesLS3578 = new Dictionary<string, int>
        {
            { GlobalStrings.Misc_RSM_Action_Code_Red_LED_On, 91 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_LED_Off, 48 },
            { GlobalStrings.Misc_RSM_Action_Code_Slow_Green_LED_Blink,  77},
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On_Continuous, 47 },
            { GlobalStrings.Misc_RSM_Action_Code_Red_LED_On_Continuous, 87 },
            { GlobalStrings.Misc_RSM_Action_Code_Yellow_LED_On_Continuous, 127 },
            { GlobalStrings.Misc_RSM_Action_Code_Beep_1__Green_LED_On, 42 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Continuous, 117 },
            {GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Very_Fast, 91 },
            { GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Fast, 92 },
            {GlobalStrings.Misc_RSM_Action_Code_Beep_Green_LED_On__Red_LED_Fast_Blink, 455 },
            {GlobalStrings.Misc_RSM_Action_Code_Green_Blink_Off, 96 },
            {GlobalStrings.Misc_RSM_Action_Code_Red_Blink_Very_Fast, 85 }
        };
        #endregion 
        private const string Family_DS1001 = "DS1001";
        private const string _MINUS_ONE = "-1";
        private const string _ONE = "1";
        /// <summary>
        /// Name of the manifest file used for application update checks.
        /// </summary>
        private static string APP_UPDATE_MANIFEST_FILE = "com.example.hhtcompanion_manifest.plist";
        /// <summary>
        /// Handlers for WebServiceManager events, one field for each kind of query result, plus
        /// query started, download progress and error.
        /// </summary>
        private WebServiceManager.WebServiceQueryStartedEventHandler ws_WebServiceQueryStartedEvent;
        private WebServiceManager.URLAvailableEventHandler ws_AppUpdateManifestURLAvailableEvent;
        private WebServiceManager.LanguageListAvailableEventHandler ws_LanguageListAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_AllPluginsListAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_PluginListByFamilyAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_PluginListByModelAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_PluginListByModelandFirmwareVersionAvailableEvent;
        private WebServiceManager.DownLoadListEventHandler ws_DownLoadListEvent;
        private WebServiceManager.DownLoadListEventHandler ws_AppUpdateManifestDownLoadEvent;
        private WebServiceManager.DownloadListProgressEventHandler ws_DownloadListProgressEvent;
        private WebServiceManager.OnErrorEventHandler ws_ErrorEvent;
        private static ApplicationManager _AppManager;
        private Thread memoryManagerThread;
        /// <summary>
        /// 1024 × 1024, the number of bytes in one megabyte, used to convert byte counts.
        /// </summary>
        private const long megaByte = 1048576;      //Bytes
        public bool IsC4URunning = false;
        private static int retrievedDefaultConfigCount = 0;
        private Version _defaultConfigVersion;
        private List<Version> _compatibleConfigVersions = new List<Version>();
        private Version _specialConfigVersion;
        private List<string> _specilConfigScannerModels;
        private static List<string> _discontinuedPlugins;
        private static List<Version> _compatiblePluginVersions;
        private bool _restartOnApplicationExit = false;
        SMSPackageManager smsPackageManager;
        StatisticsManager statisticsManager = null;
        SFDManager sfdManager;
        RSMControl rsmControl;
        DSLManager dsl = null;
        FlexiScriptManager fsm = null;
        ScanToneManager scantonemanager = null;
        SPCIControl spciControl;
        List<string> _exScanerForBarcodePrint;  // list of the Scanners can't be used in Print Barcode tab
        List<string> _exScanerForDataView;  // list of the Scanners can't be used in data view tab
                                            // Used to access the MainWindow properties from the Plugin
        object mainWindowObject = null;
        bool isDSLTabOpen = false;
        DSLManager dslDataBinder = null;
        ScannerEx dataViewScanner = null;

        #region EventHandler
        /// <summary>
        /// Runs on each discovery event. It starts one asynchronous Connected signal per found
        /// scanner, and SetRSMScannerStateAsync ignores any scanner that is not RSM2.
        /// </summary>
        private void rsmControl_ScannersFound(object sender, RSMScannerDiscoveryArgs e)
        {
            
            foreach(var ScannerItem in e.Scanners)
            {
                SetRSMScannerStateAsync(ScannerItem, GlobalEnumerations.RSMScannerStates.Connected);
            }

            //After the scanner is connected,
            //checks whether there are too many extinct scanner entries in registry.
            sessionConnectedScanner++;
            // Checks the registry only on every Nth discovery event. With an interval of 5, the
            // check runs on the 5th, 10th and 15th events, and the event is raised only when the
            // check finds too many stale entries.
            if (sessionConnectedScanner % TriggerForScannerEntriesInRegistryInterval == 0)
            {
                if (IsTooManyScannerEntriesInRegistry())
                {
                    NGEvents.GetManager().TooManyScannerEntriesInRegistryEventRaiser();
                }
            } 

        }
        #endregion


        /// <summary>
        /// Classifies a scanner as Bluetooth from its lower-cased "DeviceClass" property. "Cordless
        /// Imager" returns true. "Cordless Base" returns false, because a cordless base is the
        /// cradle, not the scanner. A scanner with no DeviceClass entry is never treated as
        /// Bluetooth.
        /// </summary>
        public bool IsBluetoothScanner(RSMScanner ScannerItem)
        {
            if (ScannerItem.Properties.ContainsKey("DeviceClass"))
            {
                string deviceClass = ScannerItem.Properties["DeviceClass"].ToLower();
                if (deviceClass.Contains("cordless"))
                {
                    if (deviceClass.Contains("base"))
                        return false;
                    else
                        return true;
                }
                // Device classes that do not contain "cordless" still count as Bluetooth when they
                // name a Bluetooth or wireless imager.
                if (deviceClass.ToLower().Contains("bluetooth imager") || deviceClass.ToLower().Contains("wireless imager"))
                    return true;
            }
            
            return false;
        }
        /// <summary>
        /// Does nothing for scanners that are not RSM2, so their LEDs are never driven from here.
        /// Each call starts a new thread. A thread start takes one object, so the scanner, state
        /// and delay are packed into an RSMCompositeScanner. The thread is not marked as
        /// background, so it can keep the process alive until its sleep and signalling finish.
        /// </summary>
        public void SetRSMScannerStateAsync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state, int delay)
        {
            if (scanner.IsRSM2)
            {
                Thread _ledThread = new Thread(SetRSMScannerStateSync);
                _ledThread.CurrentCulture = Thread.CurrentThread.CurrentCulture; //otherwise localized messages doesn't get displayed.
                _ledThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                RSMCompositeScanner rscanner = new RSMCompositeScanner();
                rscanner.Scanner = scanner;
                rscanner.State = state;
                rscanner.Delay = delay;
                _ledThread.Start(rscanner);
            }
        }
        /// <summary>
        /// Uses a default wait of 200 ms before signalling, which becomes 1000 ms for slow
        /// scanners.
        /// </summary>
        public void SetRSMScannerStateAsync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state)
        {
            SetRSMScannerStateAsync(scanner, state, 200);
        }
        /// <summary>
        /// The model prefix check is case-sensitive, so a lower-case "mp" model does not count as
        /// slow.
        /// </summary>
        public bool IsSlowScanner(RSMScanner rsmScanner)
        {
            if (rsmScanner.Model.StartsWith("MP") || rsmScanner.Model.StartsWith("DS4801"))
                return true;
            else
                return false;
        }
        /// <summary>
        /// A zero delay skips the sleep completely, so the codes are sent at once on the caller's
        /// thread.
        /// </summary>
        public void SetRSMScannerStateSync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state)
        {
            SetRSMScannerStateSync(scanner, state, 0);
        }
        /// <summary>
        /// Runs on the caller's thread and, unlike the async overload, does not check IsRSM2.
        /// </summary>
        public void SetRSMScannerStateSync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state, int delay)
        {
            RSMCompositeScanner rscanner = new RSMCompositeScanner();
            rscanner.Delay = delay;
            rscanner.Scanner = scanner;
            rscanner.State = state;
            SetRSMScannerStateSync(rscanner);
        }
        /// <summary>
        /// This is the shared worker for both paths. It sleeps first, then maps the state to an
        /// ordered list of beeper and LED codes and sends them with ScannerFlashBeep. All
        /// exceptions are swallowed, so a failed signal is silent, and it cannot end the process
        /// when this runs on its own thread. A state with no case sends nothing.
        /// </summary>
        void SetRSMScannerStateSync(object Data)
        {
            try
            {
                GlobalEnumerations.RSMScannerStates state = ((RSMCompositeScanner)Data).State;
                if (((RSMCompositeScanner)Data).Delay > 0)
                {
                    // Slow scanners wait five times as long: a delay of 200 gives a 1000 ms sleep.
                    if (IsSlowScanner(((RSMCompositeScanner)Data).Scanner))
                        Thread.Sleep(((RSMCompositeScanner)Data).Delay * 5); //wait for a moment for older devices maintain faster communication speed.
                    else
                        Thread.Sleep(((RSMCompositeScanner)Data).Delay);
                }

                RSMScanner scanner = ((RSMCompositeScanner)Data).Scanner;

                // For Bluetooth scanners, Connected is turned into DeviceVisible, which first
                // clears the red LED and the red blink.
                if (IsBluetoothScanner(scanner) && (state == GlobalEnumerations.RSMScannerStates.Connected))
                    state = GlobalEnumerations.RSMScannerStates.DeviceVisible;

                List<BeeperLEDCode> codeList = new List<BeeperLEDCode>();
                switch (state)
                {
                    case GlobalEnumerations.RSMScannerStates.Connected:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast);
                        // The TimeSpan sets the gap between codes. ScannerFlashBeep replaces it
                        // with one second for Bluetooth scanners.
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.DeviceVisible:
                        if (IsBluetoothScanner(scanner))
                        {
                            codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_Off);
                            codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Off);
                        }
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Communicating:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100));
                        break;

                    case GlobalEnumerations.RSMScannerStates.Error_Applying:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Very_Fast);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.ErrorConnecting_Cable:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_On);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.ErrorConnecting_Bluetooth:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Busy:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Slow_Green_LED_Blink);
                        // Busy and the states below use a 10 ms gap between codes, where the
                        // states above use 100 ms.
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 10));
                        break;

                    // For this state the code list holds only the slow green blink code.
                    case GlobalEnumerations.RSMScannerStates.Beep_Green_LED_On__Red_LED_Fast_Blink:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Slow_Green_LED_Blink);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Communication_Error:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_On);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.BT_Discovery:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Very_Fast);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Slow);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.BT_Warning:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Very_Fast);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Slow);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Slow_Green_LED_Blink);
                        ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.DFUDeviceArrived:
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_Off);
                        codeList.Add(BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Very_Fast);
                        // Tries the DFU arrival signal up to three times and stops at the first
                        // OK. It sleeps 300 ms after each failure, and a failure on the third try
                        // is not reported.
                        for (int tryCount = 0; tryCount < 3; tryCount++)
                        {
                            if (ScannerFlashBeep(scanner, codeList, new TimeSpan(0, 0, 0, 0, 100)) == RSMStatus.OK)
                            {
                                break;
                            }
                            Thread.Sleep(300);
                        }
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Sends a list of beeper and LED codes to a scanner. It returns ScannerInexistant for a
        /// null scanner; otherwise it returns the status from RSMControl.ControlBeeperLED.
        /// </summary>
        public RSMStatus ScannerFlashBeep(RSMScanner scanner, List<BeeperLEDCode> codeList, TimeSpan delay)
        {
            if (scanner == null)
                return RSMStatus.ScannerInexistant;

            // Bluetooth scanners always get a one-second gap between codes, whatever the caller
            // passed.
            if (IsBluetoothScanner(scanner))
                delay = new TimeSpan(0, 0, 1);

            // Only models longer than eight characters whose first eight characters contain "78"
            // get translated codes. "LS4278-M1" qualifies, but "LS4278-M" has exactly eight
            // characters and does not, so it gets the plain enum codes.
            if ((scanner.Model.Length > 8)&&(scanner.Model.Substring(0, 8).Contains("78")))
            {
                List<int> codeList_LS4278 = new List<int>();
                foreach (BeeperLEDCode code in codeList)
                {
                    Dictionary<string, int> codeMap = null;
                    // Chooses a per-model code table from LEDCodeMap for the logical codes it
                    // knows; any other code has no table.
                    switch(code)
                    {
                        case BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_On:
                            codeMap = LEDCodeMap.GreenLEDOn;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Green_LED_Off:
                            codeMap = LEDCodeMap.GreenLEDOff;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_On:
                            codeMap = LEDCodeMap.RedLEDOn;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_Off:
                            codeMap = LEDCodeMap.RedLEDOff;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Beep_1__Green_LED_On:
                            codeMap = LEDCodeMap.ShortLowHighHighBeepWithGreenLED;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Slow_Green_LED_Blink:
                            codeMap = LEDCodeMap.HighMedLowHighMedLowBeeps;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Very_Fast:
                            codeMap = LEDCodeMap.RedLEDBlinkVeryFast;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Slow:
                            codeMap = LEDCodeMap.RedLEDBlinkSlow;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Red_Blink_Off:
                            codeMap = LEDCodeMap.RedLEDBlinkOff;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Very_Fast:
                            codeMap = LEDCodeMap.GreenLEDBlinkVeryFast;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast:
                            codeMap = LEDCodeMap.GreenLEDBlinkFast;
                            break;
                        case BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Off:
                            codeMap = LEDCodeMap.GreenLEDBlinkOff;
                            break;
                        default:
                            codeMap = null;
                            break;
                    }


                    bool matching = false;
                    if (codeMap != null)
                    {
                        // Takes the first key, in dictionary order, that the upper-cased model
                        // starts with. An earlier, shorter key can therefore win over a longer,
                        // more specific one.
                        foreach (string modelName in codeMap.Keys)
                        {
                            if (scanner.Model.ToUpper().StartsWith(modelName))
                            {
                                codeList_LS4278.Add(codeMap[modelName]);
                                matching = true;
                                break;
                            }
                        }
                    }
                    // A code with no table, or whose table has no matching model, is sent as the
                    // enum's own integer value.
                    if(!matching)
                        codeList_LS4278.Add((int)code);
                }

                

                return RSMControl.ControlBeeperLED(scanner, codeList_LS4278, delay);
            }
            else
            {
                // Other models pass the enum list straight through, using the ControlBeeperLED
                // overload that takes BeeperLEDCode values.
                return RSMControl.ControlBeeperLED(scanner, codeList, delay);
            }
        }
        
        /// <summary>
        /// Reads attributes 20011 and 616 in one query and updates the scanner in place. Results:
        /// ProgrammingError if the query fails, CommunicationError if the reply is not valid XML,
        /// OK once 616 is found, and ServiceNotAvailable if 616 is missing or any other exception
        /// occurs.
        /// </summary>
        public RSMStatus RefreshConfigName(ref RSMScanner scanner)
        {
            try
            {
                String sRet;
                if (RSMControl.GetScannerAttributes(scanner, "<attrib_list>20011,616</attrib_list>", out sRet) != RSMStatus.OK)
                {
                    return RSMStatus.ProgrammingError;
                }

                System.Xml.XmlDocument document = new XmlDocument();
                try
                {
                    // XML 1.0 does not allow a character reference to U+0003, so the reply would
                    // fail to parse while that reference remains in it.
                    document.InnerXml = sRet.Replace("&#x3;", string.Empty);
                }
                catch(Exception )
                {
                    return RSMStatus.CommunicationError;
                }
                // Looks only at the children of the first node in the reply, taking each
                // "attribute" element by its "id" and "value" children.
                foreach (System.Xml.XmlNode scannerEntryNode in document.FirstChild.ChildNodes)
                {
                    if (scannerEntryNode.Name == "attribute")
                    {   
                        if (scannerEntryNode["id"].InnerText.Trim() == "20011")
                        {
                            // A version of 2.0 or above sets IsRSM2. A value of "1.9" leaves the
                            // flag as it was, because this code never clears it. A value that
                            // cannot be parsed as a version is ignored.
                            Version v20 = new Version(2,0);
                            try
                            {
                                Version v = new Version(scannerEntryNode["value"].InnerText);
                                if (v >= v20)
                                    scanner.IsRSM2 = true;
                            }
                            catch { }
                        }

                        // Returns as soon as 616 is read, so a 20011 entry that comes after it in
                        // the reply is never looked at.
                        if (scannerEntryNode["id"].InnerText.Trim() == "616")
                        {
                            scanner.ConfigName = scannerEntryNode["value"].InnerText;
                            return RSMStatus.OK;
                        }

                    }

                }
                return RSMStatus.ServiceNotAvailable;
            }
            catch
            {
                return RSMStatus.ServiceNotAvailable;
            }

        }  

        /// <summary>
        /// Returns false as soon as any in-cradle scanner reports multipoint. Each in-cradle
        /// scanner costs one attribute query, and an empty list returns true.
        /// </summary>
        public bool IsBluetoothScannersFirmwareDownloadReady(List<RSMScanner> scannerList)
        {
            foreach (RSMScanner scanner in scannerList)
            {
                if (scanner.BluetoothState == 1)//In cradle
                {
                    if (IsMultipoint(scanner))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Asks for attributes 533 and 534 up to three times. The first OK reply decides the
        /// result: it must contain both the model and the serial number, compared without regard to
        /// case.
        /// </summary>
        public bool IsScannerAlive(RSMScanner scanner)
        {
            try
            {
                string info = "";
                for (int i = 0; i < 3; i++)
                {
                    if (RSMControl.GetScannerAttributes(scanner, "<attrib_list>533,534</attrib_list>", out info) == RSMStatus.OK)
                    {
                        //The output contains scanner model and serial number, it is true.
                        return info.ToLower().Contains(scanner.Model.ToLower()) && info.ToLower().Contains(scanner.SerialNumber.ToLower());
                    }

                    // This sleep also runs after the third failed query, so an unreachable scanner
                    // takes about 900 ms before false is returned.
                    Thread.Sleep(300);
                }
                return false;
            }
            catch
            {

            }

            return false;
        }
        /// <summary>
        /// Reads attribute 538 and returns true only when the first "value" element is "true" in
        /// any letter case. Query failures, parse errors and exceptions all give false.
        /// </summary>
        public bool IsMultipoint(RSMScanner scanner)
        {
            try
            {
                string info = "";
                if (RSMControl.GetScannerAttributes(scanner, "<attrib_list>538</attrib_list>", out info) == RSMStatus.OK)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.InnerXml = info;
                    if (doc.GetElementsByTagName("value")[0].InnerText.ToLower() == "true")
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }



            return false;
        }
        /// <summary>
        /// Writes attribute 538 as False. The persistance flag is passed through to SetAttributes.
        /// True means only that no exception was thrown, because the status returned by
        /// SetAttributes is not examined.
        /// </summary>
        public bool DisableMultipoint(RSMScanner scanner, bool persistance)
        {
            try
            {
                RSMControl.SetAttributes(scanner, "<attrib_list><attribute><id>538</id><datatype>F</datatype><value>False</value></attribute></attrib_list>", persistance);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Decides whether a group of scanners can be programmed together and returns, through
        /// oldestPlugIn, the scanner whose firmware string compares lowest. An empty list returns
        /// false with a placeholder loopback scanner. One scanner returns true with that scanner.
        /// Larger groups must agree on firmware type and on a single plugin.
        /// </summary>
        public bool CompareRSMScanners(List<RSMScanner> scannerList, out RSMScanner oldestPlugIn)
        {
            oldestPlugIn = new RSMScanner("", "", IPAddress.Loopback);
            if (scannerList.Count == 0)
                return false;
            else if (scannerList.Count == 1)
            {
                oldestPlugIn = scannerList[0];
                return true;
            }
            else //more than one scanner
            {
                List<RSMScanner> remainedScanners = new List<RSMScanner>();
                // aRSMWithPlugin starts as the first scanner and is replaced by the first scanner
                // that has an available plugin. If no scanner has one, the first scanner's models
                // are used to look up a local plugin at the end.
                RSMScanner aRSMWithPlugin = scannerList[0];
                oldestPlugIn = scannerList[0];
                foreach (RSMScanner scanner in scannerList)
                {
                    //Check the plugin state of the Bluetooth scanners which is not refreshed across restart. 
                    RSMScanner result = scanner;
                    // Scanners with a nonzero BluetoothState are refreshed first. An in-cradle
                    // scanner with no secondary model fails the group unless its latest plugin is
                    // available and has at most one firmware component.
                    if (result.BluetoothState > 0)
                    {
                        rsmControl.RefreshScanner(ref result);

                        if(result.BluetoothState == 1 && String.IsNullOrEmpty(result.SecondaryModel))
                        {
                            if (!result.LatestPlugIn.IsAvailable)
                                return false;
                            if (result.LatestPlugIn.FirmwareComponents.Count > 1)
                                return false;
                        }
                    }


                    // The first pass compares scannerList[0] with itself, and any firmware-type
                    // mismatch with the current oldest scanner rejects the whole group.
                    if (CompareFirmware(oldestPlugIn.Firmware, result.Firmware) == GlobalEnumerations.FirmwareCompareReturnCodes.WrongType)
                    {
                        return false;
                    }
                    
                    // Uses a case-insensitive string comparison, not a version comparison. Because
                    // of this, "10.0" sorts below "9.0" and would be taken as the oldest.
                    if (String.Compare(oldestPlugIn.Firmware, result.Firmware, ignoreCase: true) > 0)
                    {
                        oldestPlugIn = result;
                        if(String.IsNullOrEmpty(oldestPlugIn.SecondaryModel) && !String.IsNullOrEmpty(result.SecondaryModel))
                        {
                            oldestPlugIn.SecondaryModel = result.SecondaryModel;
                            oldestPlugIn.SecondaryFirmware = result.SecondaryFirmware;
                        }
                    }
                    

                    if (result.PlugIn.IsAvailable)
                    {
                        if(aRSMWithPlugin.PlugIn.IsAvailable)
                        {
                            // Plugin names are compared without their last character,
                            // case-insensitively, so "ABC_1" and "abc_2" both reduce to "ABC_" and
                            // count as the same plugin.
                            if (result.PlugIn.PluginNameEx.ToUpper().Substring(0, result.PlugIn.PluginNameEx.Length - 1) != aRSMWithPlugin.PlugIn.PluginNameEx.ToUpper().Substring(0, aRSMWithPlugin.PlugIn.PluginNameEx.Length - 1))
                                return false;
                        }
                        else
                            aRSMWithPlugin = result;
                        // Scanners that have their own plugin skip the later checks and are not
                        // added to remainedScanners.
                        continue;
                    }
                    else
                    {
                        // These model checks apply only once a plugin-bearing scanner has been
                        // seen. Scanners that come before it are checked only in the final loop.
                        if(aRSMWithPlugin.PlugIn.IsAvailable && !aRSMWithPlugin.PlugIn.Models.Contains(result.Model.Trim()))
                            return false;

                        if (aRSMWithPlugin.PlugIn.IsAvailable && !String.IsNullOrEmpty(result.SecondaryModel) && !aRSMWithPlugin.PlugIn.Models.Contains(result.SecondaryModel.Trim()))
                            return false;
                    }

                    if (CompareFirmware(aRSMWithPlugin.Firmware, result.Firmware) == GlobalEnumerations.FirmwareCompareReturnCodes.WrongType)
                    {
                        return false;
                    }

                    // Collects the scanners without a plugin, which are checked at the end against
                    // the plugin that is chosen.
                    remainedScanners.Add(result);
                }

                ScannerPlugInVersion plugin;
                if (aRSMWithPlugin.PlugIn.IsAvailable)
                {
                    plugin = aRSMWithPlugin.PlugIn;
                }
                else
                {
                    // With no plugin on any scanner, the plugin is taken from the first local
                    // plugin found for the reference scanner's model, or for its model and
                    // secondary model. If none is found, the group is rejected.
                    List<ScannerPlugIn> localPluginList = new List<ScannerPlugIn>();
                    if (!String.IsNullOrEmpty(aRSMWithPlugin.SecondaryModel))
                    {
                        localPluginList = pluginManager.GetLocalPluginListByModels(aRSMWithPlugin.Model, aRSMWithPlugin.SecondaryModel);
                    }
                    else
                    {
                        localPluginList = pluginManager.GetLocalPluginListByModel(aRSMWithPlugin.Model);
                    }

                    if (localPluginList.Count == 0)
                        return false;
                    else
                        plugin = localPluginList[0].LatestPlugIn;

                }

                // Each remaining scanner's primary model must appear in the chosen plugin's model
                // list.
                foreach (RSMScanner scanner in remainedScanners)
                {
                    if (!plugin.Models.Contains(scanner.Model))
                    {
                        return false;
                    }
                }

            }



            return true;
        }
        /// <summary>
        /// Writes attribute 616 persistently with privilege mode turned off for the write. Errors
        /// are swallowed. Both paths leave EnterPrivilegeModeWhenProgramming set to true, whatever
        /// its value was before.
        /// </summary>
        public void SetConfigName(string configName, RSMScanner Scanner)
        {
            try
            {

                rsmControl.EnterPrivilegeModeWhenProgramming = false;
                // Pads the name with spaces to 16 characters before XML escaping: "Store" becomes
                // "Store" followed by 11 spaces. Longer names are not shortened.
                rsmControl.SetAttributes(Scanner, "<attrib_list><attribute><id>616</id><datatype>S</datatype><value>" + System.Security.SecurityElement.Escape(configName.PadRight(16, ' ')) + "</value></attribute></attrib_list>", true);
                rsmControl.EnterPrivilegeModeWhenProgramming = true;
            }
            catch
            {
                rsmControl.EnterPrivilegeModeWhenProgramming = true;
            }
        }
        /// <summary>
        /// An in-cradle scanner (BluetoothState 1) is swapped for the first listed scanner whose
        /// ParentScannerID equals its Id. Otherwise, or if no listed scanner matches, the input
        /// scanner is returned.
        /// </summary>
        public RSMScanner SelectImagingScanner(RSMScanner rsmScanner, ObservableCollection<ScannerEx> scannerList)
        {
            if (rsmScanner.BluetoothState == 1)
            {
                foreach (ScannerEx scanner in scannerList)
                {
                    if (scanner.ParentScannerID == rsmScanner.Id)
                        return scanner.Scanner;
                }

            }


            return rsmScanner;
        }

        public void StartRegistryCleanUp()
        {
            // Delegates to RSMControl.UninstallDevices. This pairs with the
            // too-many-registry-entries event raised on discovery.
            RSMControl.UninstallDevices();
        }

        #region "SMS Packages"
        /// <summary>
        /// Returns null when no package manager exists. Otherwise it marks the returned package as
        /// saved before handing it back.
        /// </summary>
        public SMSPackage GetSMSPackage()
        {
            if (smsPackageManager != null)
            {
                SMSPackage package = smsPackageManager.GetSMSPackage();
                package.GlobalData.IsSaved = true;
                return package;
            }
            else
                return null;
        }

        /// <summary>
        /// Loads a package from disk and returns it unchanged unless its status is OK. For each
        /// rule it resolves the plugin, imports plugins bundled in the package where needed, and
        /// fills in plugin details. It stops at the first rule that sets an error status. A package
        /// with no rules gets one empty rule, and the file can then be added to the recent file
        /// list.
        /// </summary>
        public SMSPackage GetSMSPackage(string Filepath, bool UpdateRecentFileList)
        {
            SMSPackage package = smsPackageManager.GetSMSPackage(Filepath);

            if (package.Status != GlobalEnumerations.SMSPackageStates.PackageStatusOK)
                return package;

            // Update the plugin informations
            foreach (SMSRule rule in package.Rules)
            {
                ScannerPlugInVersion p;
                // GetPlugin sets the state and returns the installed plugin through p, which the
                // rule receives below.
                GlobalEnumerations.PluginStates pluginState = GetPlugin(rule.PluginFullname, out p);
                switch (pluginState)
                {
                    case GlobalEnumerations.PluginStates.Beta:
                    case GlobalEnumerations.PluginStates.TooOld:

                        // The bundled plugin path is ExtractedFilePath, then PluginFolder, then
                        // PluginFilename, joined with backslashes: "C:\tmp\pkg", "Plugins" and
                        // "x.plg" give "C:\tmp\pkg\Plugins\x.plg". If that file is missing, the
                        // status becomes PkgPluginMissing.
                        if (File.Exists(package.ExtractedFilePath + @"\" + package.GlobalData.PluginFolder + @"\" + rule.PluginFilename))
                        {
                            String updatedPluginFilename;
                            GlobalEnumerations.IOReturnCodes ret = ImportPlugin(package.ExtractedFilePath + @"\" + package.GlobalData.PluginFolder + @"\" + rule.PluginFilename, out updatedPluginFilename);
                            // The state is read again after the import, so the rule records the
                            // state of the plugin that is installed afterwards.
                            pluginState = GetPlugin(rule.PluginFullname, out p);

                            // Only invalid arguments, a discontinued plugin and a requested
                            // restart stop the load; any other import result carries on with the
                            // refreshed state.
                            if (ret == GlobalEnumerations.IOReturnCodes.InvalidArguments)
                            {
                                package.Status = GlobalEnumerations.SMSPackageStates.PkgPluginMissing;
                                return package;
                            }

                            else if (ret == GlobalEnumerations.IOReturnCodes.Discontinued)
                            {
                                package.Status = GlobalEnumerations.SMSPackageStates.PkgDiscontinuedPluginBelow;
                                package.PkgDiscontinuedPlugin = rule.PluginFullname;
                                return package;
                            }
                            else if (ret == GlobalEnumerations.IOReturnCodes.SystemRestartRequested)
                            {
                                package.Status = GlobalEnumerations.SMSPackageStates.UserTerminatedPluginInstallationAndSystemRestart;
                                return package;
                            }
                        }
                        else
                        {
                            package.Status = GlobalEnumerations.SMSPackageStates.PkgPluginMissing;
                            return package;
                        }

                        break;
                    // Same import handling as for beta and too-old plugins, but inside a try
                    // block. An exception here falls through with whatever state and plugin were
                    // set before it.
                    case GlobalEnumerations.PluginStates.NotonFile:
                        try
                        {

                            if (File.Exists(package.ExtractedFilePath + @"\" + package.GlobalData.PluginFolder + @"\" + rule.PluginFilename))
                            {
                                String updatedPluginFilename;
                                GlobalEnumerations.IOReturnCodes ret = ImportPlugin(package.ExtractedFilePath + @"\" + package.GlobalData.PluginFolder + @"\" + rule.PluginFilename, out updatedPluginFilename);
                                pluginState = GetPlugin(rule.PluginFullname, out p);

                                if (ret == GlobalEnumerations.IOReturnCodes.InvalidArguments)
                                {
                                    package.Status = GlobalEnumerations.SMSPackageStates.PkgPluginMissing;
                                    return package;
                                }
                                else if (ret == GlobalEnumerations.IOReturnCodes.Discontinued)
                                {
                                    package.Status = GlobalEnumerations.SMSPackageStates.PkgDiscontinuedPluginBelow;
                                    package.PkgDiscontinuedPlugin = rule.PluginFullname;
                                    return package;
                                }
                                else if (ret == GlobalEnumerations.IOReturnCodes.SystemRestartRequested)
                                {
                                    package.Status = GlobalEnumerations.SMSPackageStates.UserTerminatedPluginInstallationAndSystemRestart;
                                    return package;
                                }
                            }
                            else
                            {
                                package.Status = GlobalEnumerations.SMSPackageStates.PkgPluginMissing;
                                return package;
                            }
                        }
                        catch (Exception)
                        {

                        }

                        break;
                    // A discontinued plugin stops the load at once and records which plugin caused
                    // it.
                    case GlobalEnumerations.PluginStates.Discontinued:
                        package.Status = GlobalEnumerations.SMSPackageStates.PkgDiscontinuedPluginBelow;
                        package.PkgDiscontinuedPlugin = rule.PluginFullname;
                        return package;

                    // In-progress, released and unknown states keep the installed plugin as it is.
                    case GlobalEnumerations.PluginStates.InProgress:
                    case GlobalEnumerations.PluginStates.Released:
                    default:
                        break;
                }

                // A rule without a management protocol gets a new empty ParameterValue, so the
                // rule never leaves here holding a null protocol.
                ParameterValue managementProtocol = new ParameterValue();
                if (rule.ManagementProtocol != null)
                    managementProtocol = rule.ManagementProtocol;

                rule.Plugin = p;
                // Looks up the newest available version for the rule's plugin family, firmware and
                // name, so the rule holds both the installed plugin and the latest one.
                ScannerPlugInVersion latest = GetLatestScannerPluginVersion(rule.Plugin.Family, rule.Plugin.Firmware, rule.Plugin.Name);
                rule.Latest_Plugin = latest;
                rule.PluginState = pluginState;
                rule.ManagementProtocol = managementProtocol;
                managementProtocol = null;
            }
            // A package with zero rules gets one new empty rule, so later code can rely on
            // Rules[0] existing.
            if (package.Rules.Count == 0)
            {
                SMSRule Rule;
                package.AddNewRule(out Rule);
            }

            package.GlobalData.IsSaved = true;

            if (UpdateRecentFileList)
            {
                try
                {
                    if (package.Rules.Count != 0)
                    {
                        // The plugin label in the recent file list is "Multiple" for more than one
                        // rule, "Undefined" for a single rule without a plugin, and otherwise the
                        // single plugin's family.
                        if (package.Rules.Count > 1)
                        {
                            // The entry is stamped with the file's last access time, while a save
                            // uses the current time. Any failure while updating the list is
                            // ignored.
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SMSPackage, package.Name, package.Version, Filepath, NGApplicationManagerRes.Multiple, File.GetLastAccessTime(Filepath)));
                        }
                        else if (package.Rules[0].Plugin == null)
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SMSPackage, package.Name, package.Version, Filepath, NGApplicationManagerRes.Undefined, File.GetLastAccessTime(Filepath)));
                        }
                        else
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SMSPackage, package.Name, package.Version, Filepath, package.Rules[0].Plugin.Family, File.GetLastAccessTime(Filepath)));
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
            return package;
        }
        /// <summary>
        /// Returns the package manager's result code. Only on Success is the package marked as
        /// saved and, if asked, added to the recent file list. A failed save leaves IsSaved
        /// unchanged.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSMSPackage(SMSPackage Package, string Filepath, bool UpdateRecentFileList)
        {
            // The package manager receives only the package, so the target path has to be set on
            // it before the save.
            Package.Filename = Filepath;
            GlobalEnumerations.IOReturnCodes ret = smsPackageManager.SaveSMSPackage(Package);
            if (ret == GlobalEnumerations.IOReturnCodes.Success)
            {
                Package.GlobalData.IsSaved = true;
                if (UpdateRecentFileList)
                {
                    if (Package.Rules.Count != 0)
                    {
                        // Uses the same labelling rule as loading: "Multiple", "Undefined" or the
                        // single plugin's family. Nothing is recorded when there are no rules.
                        if (Package.Rules.Count > 1)
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SMSPackage, Package.Name, Package.Version, Filepath, NGApplicationManagerRes.Multiple, System.DateTime.Now));
                        }
                        else if (Package.Rules[0].Plugin == null)
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SMSPackage, Package.Name, Package.Version, Filepath, NGApplicationManagerRes.Undefined, System.DateTime.Now));
                        }
                        else
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SMSPackage, Package.Name, Package.Version, Filepath, Package.Rules[0].Plugin.Family, System.DateTime.Now));
                        }
                    }
                }
            }
            return ret;
        }
       
        #endregion

    }
}
