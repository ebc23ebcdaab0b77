/*
 * Builds two printable reports and drives the check for application and plug-in updates. For the
 * bioptic flash drive checklist and the statistics report, the Initialize methods fill an NGPrint
 * dialog object from saved page preferences. The Refresh and Print methods copy the dialog's
 * values back into the report object, then build or print the document. For updates,
 * InitAppUpdateService must run first: it configures the WebServiceManager singleton and creates
 * the handler delegates that later queries attach. The Async methods start a new thread that calls
 * CheckForUpdates. That method asks for application updates, plug-in lists or both, blocks in
 * Monitor.Wait until another thread pulses the shared lock object, and reports the outcome through
 * NGEvents. Cancel and error flags live in the shared state object, which is reset after each
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Diagnostics;
using NGWebServiceManager;
using NGSolutionGlobals;
using System.Windows; //Solution Editor project dependency for Clipboard
using System.Windows.Controls; //Solution Builder, Solution Editor project dependency for ListView and TreeView objects
using NGScannerCommunication;
using System.Windows.Forms; //Include to be able to access Files/Folders browse dialogs
using NGSynapseCodec;
using NGEmailClient;
using NGSMSPackage;
using NGADFMachine;
using NGMDFCodec;
using NGVendor;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider

    {
        #region Print Report Methods

        /// <summary>
        /// Prepares the checklist dialog: it loads report resources, fills the barcode size and
        /// paper size lists, then reads orientation, margins and paper index from preferences. Any
        /// exception is logged and returns false, and PrintObject may already be partly filled at
        /// that point.
        /// </summary>
        public bool InitializeBiopticFlashDriveChecklistPrintDialog(ref NGPrint PrintObject)
        {
            try
            {
                SingleBarcodeReportType = NGReporter.BarcodeTypes.IOLogo;
                DefaultsBarcodeReportObj.InitSingleBarcodeReport();

                NGReporter.ResourceInfo resources = new NGReporter.ResourceInfo();
                DefaultsBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.BiopticFlashDriveChecklist, ref resources);
                // Overwrites whatever Hyperlink LoadReportResources put into resources with the
                // value from the application config, before SetResourceInfo stores them.
                resources.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                resources.LogoBitmap = VendorInfo.GetImage("PrintLogo"); 

                DefaultsBarcodeReportObj.SetResourceInfo(resources);
                // Copies the report's caption setting into the dialog, so the dialog starts from
                // the report's current choice.
                PrintObject.BarcodeLayoutCaptions = DefaultsBarcodeReportObj.IncludeCaptions;

                // The loop looks up entries by the index strings "0", "1", "2"…, so the formats
                // dictionary must use consecutive numeric keys from zero. A gap throws
                // KeyNotFoundException, and a value that isn't milSizeInfo throws
                // InvalidCastException; the catch below turns either into false.
                Dictionary<string, object> barlist = DefaultsBarcodeReportObj.GetBarcodeFormats();
                for (int indx = 0; indx < barlist.Count; indx++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)barlist[indx.ToString()]).desc);
                }
                // Always preselects the first barcode size, whatever was chosen before.
                PrintObject.MilSizeListIndex = 0;

                foreach (KeyValuePair<string, NGReporter.PaperType> pair in DefaultsBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                // Preference 100105 holds orientation; only the value 1 gives landscape, while any
                // other number or unparsable text leaves 0 and gives portrait.
                int currentOrientation = 0;
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out currentOrientation);
                if (currentOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // These initial values are overwritten by TryParse, which sets its out value to 0
                // on failure, so each failing parse has to put 100 back explicitly.
                Double left = 100;
                Double right = 100;
                Double bottom = 100;
                Double top = 100;

                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100103"), out left))
                    left = 100;
                // Margins are kept in preferences in hundredths and divided here: a stored 25
                // becomes 0.25, and a missing or bad value becomes 1.0.
                PrintObject.LeftMargin = left / 100;
                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100104"), out right))
                    right = 100;
                PrintObject.RightMargin = right / 100;
                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100101"), out top))
                    top = 100;
                PrintObject.TopMargin = top / 100;
                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottom))
                    bottom = 100;
                PrintObject.BottomMargin = bottom / 100;
                
                // byte.TryParse yields 0 for text that isn't a number or is over 255, so the first
                // paper size is chosen. The index is not checked against PageSizeList's length.
                byte paperIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out paperIndex);
                PrintObject.PageSizeListIndex = paperIndex;
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the checklist's DocumentSequence from the fixed report; unlike the statistics
        /// refresh, it reads no margins or orientation from PrintObject. Returns false after
        /// logging any exception.
        /// </summary>
        public bool RefreshBiopticFlashDriveChecklistPrintDialog(ref NGPrint PrintObject)
        {
            try
            {
                PrintObject.DocumentSequence = DefaultsBarcodeReportObj.LoadFixedReportReport(GlobalEnumerations.ReportTypes.BiopticFlashDriveChecklist);
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares the statistics dialog from the scanner data in statDataObj. Unlike the
        /// checklist, the resources come from the report itself after InitStatisticsReport, and no
        /// barcode size list is filled. The preference keys and the margin scaling are the same as
        /// in the checklist dialog.
        /// </summary>
        public bool InitializeStatisticsReportPrintDialog(StatisticsReportData statDataObj, ref NGPrint PrintObject)
        {
            try
            {
                StatisticsReportObj.InitStatisticsReport();
                // Takes the report's own resources so that only Hyperlink and LogoBitmap are
                // changed before SetResourceInfo writes them back.
                NGReporter.ResourceInfo resources = StatisticsReportObj.GetResourceInfo();
                resources.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                foreach (KeyValuePair<string, NGReporter.PaperType> pair in StatisticsReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                int currentOrientation = 0;
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out currentOrientation);
                if (currentOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                Double left = 100;
                Double right = 100;
                Double bottom = 100;
                Double top = 100;

                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100103"), out left))
                    left = 100;
                PrintObject.LeftMargin = left / 100;
                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100104"), out right))
                    right = 100;
                PrintObject.RightMargin = right / 100;
                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100101"), out top))
                    top = 100;
                PrintObject.TopMargin = top / 100;
                if (!Double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottom))
                    bottom = 100;
                PrintObject.BottomMargin = bottom / 100;
                byte paperIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out paperIndex);
                PrintObject.PageSizeListIndex = paperIndex;

                // The logo is added and the resources are stored only after the preferences are
                // read, so a failure above leaves the report's resources unchanged.
                resources.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                StatisticsReportObj.SetResourceInfo(resources);

                NGReporter.StatisticsReportInfo statInfo = new NGReporter.StatisticsReportInfo();
                // ScannerName and ModelNumber are both filled from StatScanner.Model.
                statInfo.ScannerName = statDataObj.StatScanner.Model;
                statInfo.SerialNumber = statDataObj.StatScanner.SerialNumber;
                statInfo.ModelNumber = statDataObj.StatScanner.Model;
                statInfo.Firmware = statDataObj.StatScanner.FirmwareDisplayName;
                statInfo.DateOfManu = statDataObj.StatScanner.DateOfManu;
                statInfo.TimeStamp = statDataObj.TimeStamp;
                statInfo.IsFullReport = statDataObj.PrintFullReport;
                statInfo.SlowestDecDataforPrint = statDataObj.SlowestDecDataforPrint;
                statInfo.IsHGDataAvailable = statDataObj.IsHGDataAvailable;
                statInfo.ScannerBitmap = statDataObj.StatScanner.Plugin.Picture;
                statInfo.FirmwareVersion = statDataObj.StatScanner.Plugin.Revision;

                if (statDataObj.StatScanner.Filename == "" || statDataObj.StatScanner.Filename == null)
                {
                    statInfo.WindowsFileName = "";
                }
                else
                {
                    statInfo.WindowsFileName = Path.GetFileName(statDataObj.StatScanner.Filename);
                }
                statInfo.PlugInName = statDataObj.StatScanner.Plugin.FullName;
                statInfo.Notes = statDataObj.StatScanner.Notes;
                statInfo.StatData = statDataObj.StatData;

                statInfo.SinglePrintActualHeight = statDataObj.SinglePrintActualHeight;
                statInfo.ExpList = statDataObj.ExpList;

                statInfo.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                // Statistics info is stored first, then the scanner's parameters; both come from
                // the same StatScanner.
                StatisticsReportObj.SetStatisticsInfo(statInfo);
                StatisticsReportObj.SetParamInfo(statDataObj.StatScanner);

            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pushes the dialog's current margins, orientation and paper index into the report, then
        /// generates a new document. Margins go back to hundredths by truncating: 0.255 × 100 =
        /// 25.5 becomes 25. Orientation uses the same 1 = landscape, 0 = portrait encoding as the
        /// preference read in the Initialize method.
        /// </summary>
        public bool RefreshStatisticsReportPrintDialog(StatisticsReportData statData, ref NGPrint PrintObject)
        {
            try
            {
                StatisticsReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StatisticsReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StatisticsReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StatisticsReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StatisticsReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                StatisticsReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                //Regenerate the FixedDocument - FixedDocument objects cannot be reused once printed
                PrintObject.Document = null;
                PrintObject.Document = StatisticsReportObj.GenerateStatFixedDocumentReport(statData.StatScanner);
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the statistics report as an XPS file to fileName; any exception is logged and
        /// returns false.
        /// </summary>
        public bool SaveStatisticsReport(string fileName)
        {
            try
            {
                StatisticsReportObj.SaveXPSReport(fileName);
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a null PrintObject the report prints with whatever settings it already holds.
        /// Exceptions from PrintReport are not caught here, so they reach the caller.
        /// </summary>
        public void PrintStatisticsReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                StatisticsReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                StatisticsReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StatisticsReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StatisticsReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StatisticsReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StatisticsReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            StatisticsReportObj.PrintReport();
        }

        #endregion

        #region iProviderMethods
        /// <summary>
        /// Reads the URL and credentials from settings, configures the web service, and creates the
        /// event handler delegates. It then clears every state flag and returns whether the service
        /// answers. It must run before any update check, because the checks attach the delegate
        /// fields created here.
        /// </summary>
        public bool InitAppUpdateService()
        {
            // Pull Web Service Connection Related values
            InitWebService(Resources.GetSettingNode("preference/web-service/url"),
                           Resources.GetSettingNode("preference/web-service/username"),
                           Resources.GetSettingNode("preference/web-service/password"),
                           Paths.Temp);
            state.ResetAllStates();
            return CheckWebServiceHealth();
        }

        /// <summary>
        /// Runs on the caller's thread and blocks there until each of its Monitor.Wait calls is
        /// pulsed.
        /// </summary>
        public WebUpdates CheckForAllUpdates()
        {
            return CheckForUpdates(GlobalEnumerations.WebUpdateFileTypes.All);
        }

        /// <summary>
        /// Starts a foreground thread, since IsBackground is left false. The WebUpdates that
        /// CheckForUpdates returns is discarded, so the result reaches listeners only through the
        /// CheckForUpdateComplete event.
        /// </summary>
        public void CheckForAllUpdatesAsync()
        {
            Thread t = new Thread(new ParameterizedThreadStart(CheckForUpdatesForAsyncCalls));

            t.Start(GlobalEnumerations.WebUpdateFileTypes.All);
        }

        /// <summary>
        /// Same pattern as CheckForAllUpdatesAsync, limited to application updates.
        /// </summary>
        public void CheckForApplicationUpdatesAsync()
        {
            Thread t = new Thread(new ParameterizedThreadStart(CheckForUpdatesForAsyncCalls));
            
            t.Start(GlobalEnumerations.WebUpdateFileTypes.Application);
        }

        /// <summary>
        /// Same pattern, limited to plug-ins; CheckForUpdates handles PlugIn by fetching the full
        /// plug-in list and filtering it.
        /// </summary>
        public void CheckForNewAndUpdatedPlugInsAsync()
        {
            Thread t = new Thread(new ParameterizedThreadStart(CheckForUpdatesForAsyncCalls));

            t.Start(GlobalEnumerations.WebUpdateFileTypes.PlugIn);
        }

        /// <summary>
        /// Packs the family into a criteria dictionary and hands it to
        /// CheckPlugInsUpdatesByQueryForAsyncCalls on a new foreground thread.
        /// </summary>
        public void CheckPlugInsUpdatesForScnFamilyAsync(string scannerFamily)
        {
            Dictionary<PlugInQueryField, string> criteria = new Dictionary<PlugInQueryField, string>();

            criteria.Add(PlugInQueryField.FAMILY, scannerFamily);

            Thread t = new Thread(new ParameterizedThreadStart(CheckPlugInsUpdatesByQueryForAsyncCalls));

            t.Start(criteria);
        }

        public void CheckPlugInsUpdatesForScnModelAsync(string scannerModel)
        {
            Dictionary<PlugInQueryField, string> criteria = new Dictionary<PlugInQueryField, string>();

            criteria.Add(PlugInQueryField.MODEL, scannerModel);

            Thread t = new Thread(new ParameterizedThreadStart(CheckPlugInsUpdatesByQueryForAsyncCalls));

            t.Start(criteria);
        }

        /// <summary>
        /// Model and firmware both go into one criteria dictionary, so the query receives both keys
        /// together.
        /// </summary>
        public void CheckPlugInsUpdatesForScnFirmwareAsync(string scannerModel, string scannerFirmware)
        {
            Dictionary<PlugInQueryField, string> criteria = new Dictionary<PlugInQueryField, string>();

            criteria.Add(PlugInQueryField.MODEL, scannerModel);
            criteria.Add(PlugInQueryField.FIRMWARE, scannerFirmware);

            Thread t = new Thread(new ParameterizedThreadStart(CheckPlugInsUpdatesByQueryForAsyncCalls));

            t.Start(criteria);
        }

        /// <summary>
        /// Wraps the list as NewPlugins in a fresh WebUpdates; the other lists keep whatever
        /// WebUpdates' constructor gives them. The type passed is PluginsByFamily, whatever query
        /// produced the list.
        /// </summary>
        public void DownloadPlugInsAsync(List<ScannerPlugInVersion> pluginList)
        {
            WebUpdates updates = new WebUpdates();
            updates.NewPlugins = pluginList;
            DownloadUpdatesAsync(updates, GlobalEnumerations.WebUpdateFileTypes.PluginsByFamily);
        }

        public void DownloadAppUpdatesAsync(List<ApplicationUpdate> appUpdateList)
        {
            WebUpdates webUpdates = new WebUpdates();
            webUpdates.ApplicationUpdates = appUpdateList;
            DownloadUpdatesAsync(webUpdates, GlobalEnumerations.WebUpdateFileTypes.Application);
        }

        /// <summary>
        /// Passes the list straight to InstallUpdatesAsync tagged as Application;
        /// InstallPlugInsAsync below does the same with PlugIn.
        /// </summary>
        public void InstallAppUpdatesAsync(List<ApplicationUpdate> appUpdateList)
        {
            InstallUpdatesAsync(appUpdateList, GlobalEnumerations.WebUpdateFileTypes.Application);
        }

        public void InstallPlugInsAsync(List<ScannerPlugInVersion> pluginList)
        {
            InstallUpdatesAsync(pluginList, GlobalEnumerations.WebUpdateFileTypes.PlugIn);
        }

        /// <summary>
        /// Cancels the query, the downloads and the installation, in that order, so a pending query
        /// stops before the later stages are cancelled.
        /// </summary>
        public void CancelUpdateProcess()
        {
            CancelWebQuery();
            CancelWebDownloads();
            CancelInstallation();
        }

        /// <summary>
        /// Only sets RestartOnApplicationExit; no restart is started from this method.
        /// </summary>
        public void RestartForAppComponentUpgrade()
        {
            RestartOnApplicationExit = true;
        }

        /// <summary>
        /// Writes the activity report for updates to a fixed file in the temp folder and opens it
        /// in Notepad only when writing succeeded. The return value is the result of writing the
        /// report, not of starting Notepad.
        /// </summary>
        public bool ShowCheckForUpdatesActivityReport(ref WebUpdates updates)
        {
            bool returnCode = GenerateCheckForUpdatesActivityReport(updates, Paths.Temp + "\\CheckForUpdateHistoryReport.txt");

            if (returnCode)
            {
                Process.Start("notepad.exe", Paths.Temp + "\\CheckForUpdateHistoryReport.txt");
            }
            return returnCode;
        }

        /// <summary>
        /// Estimates the disk space updates need on the drive that holds the startup folder. Each
        /// plug-in is counted three times, the first plug-in twice more, and a 10% margin is added.
        /// Example: application updates of 100 and plug-ins of 40 and 60 give 100 + 3 × 100 = 400,
        /// plus 2 × 40 = 480, plus 48 = 528. That passes only if free space is strictly greater
        /// than 528.
        /// </summary>
        public bool IsDiskSpaceAvailableForUpdates(WebUpdates updates)
        {
            bool returnCode = false;

            long availableSpace = new DriveInfo(new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Root.Name).AvailableFreeSpace;

            List<ScannerPlugInVersion> plugInList = new List<ScannerPlugInVersion>();
            // New plug-ins are added before updated ones, so First() below picks the first new
            // plug-in when there is one. A null list makes AddRange throw ArgumentNullException,
            // which this method doesn't catch.
            plugInList.AddRange(updates.NewPlugins);
            plugInList.AddRange(updates.PluginUpdates);
            long totalUpdatesSize = GetTotalAppUpdatesSize(updates.ApplicationUpdates) + (GetTotalPlugInsSize(plugInList) * 3);

            if (plugInList.Count != 0)
            {
                totalUpdatesSize += (plugInList.First().Size*2);
            }

            // The 10% uses integer division and drops the remainder: 528 → 52, not 52.8.
            totalUpdatesSize = totalUpdatesSize + (totalUpdatesSize != 0 ? Math.Abs((totalUpdatesSize * 10) / 100) : 0);

            if (totalUpdatesSize < availableSpace)
            {
                returnCode = true;
            }
            return returnCode;
        }

        #endregion

        #region iAppUpdateAvailableMethods

        /// <summary>
        /// Points the WebServiceManager singleton at the temp folder, URL and credentials, and
        /// creates one delegate per service event. The delegates are only stored in fields here;
        /// the query methods below attach them right before a request and detach them after.
        /// </summary>
        private void InitWebService(string url, string userName, string password, string tempFolder)
        {
            WebServiceManager ws = WebServiceManager.GetWebServiceManager();

            ws.TempDownloadFolder = tempFolder;
            ws.SetServiceUrl(url);
            ws.AuthenticateServer(userName, password);

            ws_WebServiceQueryStartedEvent = new WebServiceManager.WebServiceQueryStartedEventHandler(webServiceManager_WebServiceQueryStartedEvent);

            ws_AppUpdateManifestURLAvailableEvent = new WebServiceManager.URLAvailableEventHandler(webServiceManager_AppUpdateManifestURLAvailableEvent);
            ws_AllPluginsListAvailableEvent = new WebServiceManager.PluginListAvailableEventHandler(webServiceManager_AllPluginsListAvailableEvent);
            ws_PluginListByFamilyAvailableEvent = new WebServiceManager.PluginListAvailableEventHandler(webServiceManager_PluginListByFamilyAvailableEvent);
            ws_PluginListByModelAvailableEvent = new WebServiceManager.PluginListAvailableEventHandler(webServiceManager_PluginListByModelAvailableEvent);
            ws_PluginListByModelandFirmwareVersionAvailableEvent = new WebServiceManager.PluginListAvailableEventHandler(webServiceManager_PluginListByModelandFirmwareVersionAvailableEvent);

            ws_DownLoadListEvent = new WebServiceManager.DownLoadListEventHandler(webServiceManager_DownLoadListEvent);
            ws_AppUpdateManifestDownLoadEvent = new WebServiceManager.DownLoadListEventHandler(webServiceManager_AppUpdateManifestDownLoadEvent);
            ws_DownloadListProgressEvent = new WebServiceManager.DownloadListProgressEventHandler(webServiceManager_DownloadListProgressEvent);
            ws_LanguageListAvailableEvent = new WebServiceManager.LanguageListAvailableEventHandler(webServiceManager_LanguageListAvailableEvent);
            ws_ErrorEvent = new WebServiceManager.OnErrorEventHandler(webServiceManager_ErrorEvent);
        }

        private bool CheckWebServiceHealth()
        {
            return WebServiceManager.GetWebServiceManager().CheckServiceAvailability();
        }

        /// <summary>
        /// Thread entry point: the object passed to Thread.Start must be a WebUpdateFileTypes
        /// value, or the cast throws on that thread.
        /// </summary>
        private void CheckForUpdatesForAsyncCalls(object updateType)
        {
            CheckForUpdates((GlobalEnumerations.WebUpdateFileTypes)updateType);
        }

        /// <summary>
        /// Runs one update check and raises CheckForUpdateComplete. Every exit from the main path
        /// raises it once, except when the result is invalid and both cancel and error flags are
        /// clear: then it reports UnknownError. A check already cancelled on entry only resets the
        /// query state. The Plugins-by-family, by-model and by-model-and-firmware cases do nothing
        /// here, so they leave an invalid result and end in one of the failure events.
        /// </summary>
        private WebUpdates CheckForUpdates(GlobalEnumerations.WebUpdateFileTypes updateType)
        {
            WebUpdates webUpdates = new WebUpdates();

            // A cancel made before the check starts is reported at once, and the query flags are
            // cleared so the next check can run.
            if (state.WebQueryCancelled)
            {
                //Fire Check for Update cancelled event
                CheckForUpdatesCompleteEventArgs args = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.CheckForUpdatesCancelled);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(args);
                state.ResetWebQueryState();
                return webUpdates;
            }

            switch (updateType)
            {
                case GlobalEnumerations.WebUpdateFileTypes.PlugIn:

                    webUpdates = getAllPluginUpdates();
                    webUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugIn;

                    break;

                case GlobalEnumerations.WebUpdateFileTypes.Application:

                    webUpdates = getApplicationUpdates();
                    webUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.Application;

                    break;

                // Plug-ins are fetched only after a valid application result. If the plug-in step
                // fails, the result stays valid with CurrentType Application and no plug-in lists,
                // and a success event is still raised.
                case GlobalEnumerations.WebUpdateFileTypes.All:

                    webUpdates = getApplicationUpdates();

                    if (webUpdates.IsValid)
                    {
                        WebUpdates allPlugInUpdates = getAllPluginUpdates();

                        if (allPlugInUpdates.IsValid)
                        {
                            webUpdates.NewPlugins = allPlugInUpdates.NewPlugins;
                            webUpdates.PluginUpdates = allPlugInUpdates.PluginUpdates;
                            webUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.All;
                        }
                    }
                    break;

                case GlobalEnumerations.WebUpdateFileTypes.PluginsByFamily:
                    break;

                case GlobalEnumerations.WebUpdateFileTypes.PluginsByModel:
                    break;

                case GlobalEnumerations.WebUpdateFileTypes.PluginsByModelAndFirmware:
                    break;
            }
            
            // For an invalid result, the cancel flag is checked before the error flag, so a check
            // that was both cancelled and failed is reported as cancelled.
            if (!webUpdates.IsValid)
            {
                if (state.CancelState)
                {
                    //Fire Check for Update cancelled event
                    CheckForUpdatesCompleteEventArgs args = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.CheckForUpdatesCancelled);
                    NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(args);
                }
                else if (state.ErrorState)
                {
                    //Fire Check for Update Error event
                    CheckForUpdatesCompleteEventArgs args = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.CheckForUpdatesError);
                    NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(args);
                }
                else
                {
                     CheckForUpdatesCompleteEventArgs args = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.UnknownError);
                     NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(args);
                }
            }

            // Query and download flags are cleared before the success event is raised, so a
            // listener that starts a new check sees clean state.
            state.ResetWebQueryState();
            state.ResetWebDownloadState();

            // The success arguments are built every time but raised only for a valid result; an
            // invalid one has already raised its failure event above.
            CheckForUpdatesCompleteEventArgs retArgs = new CheckForUpdatesCompleteEventArgs(webUpdates.ApplicationUpdates, webUpdates.NewPlugins, webUpdates.PluginUpdates, GlobalEnumerations.CheckForUpdatesReturnCodes.Successful);
            if (webUpdates.IsValid)
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(retArgs);
            return webUpdates;
        }

        /// <summary>
        /// Fetches the manifest URL, downloads and loads the manifest, filters it, and returns a
        /// WebUpdates marked valid only on full success. A load or filter failure sets
        /// WebQueryError, so CheckForUpdates reports an error. A failed download returns without
        /// setting that flag here.
        /// </summary>
        private WebUpdates getApplicationUpdates()
        {
            WebUpdates webUpdates = new WebUpdates();
            
            if (state.WebQueryCancelled)
            {
                return webUpdates;
            }

            WebServiceManager wsManager = WebServiceManager.GetWebServiceManager();

            // Subscribing and requesting inside the lock means a pulse can only be delivered once
            // this thread has reached Monitor.Wait, which releases the lock. Wait has no timeout,
            // so this thread stays blocked until some other thread pulses appUpdateManifest.
            lock (appUpdateManifest)
            {
                wsManager.AppUpdateManifestURLAvailableEvent += ws_AppUpdateManifestURLAvailableEvent;
                wsManager.GetAppUpdateManifestFileURL();
                Monitor.Wait(appUpdateManifest);
                // The handler is detached once the wait ends, so the next query doesn't attach it
                // a second time.
                wsManager.AppUpdateManifestURLAvailableEvent -= ws_AppUpdateManifestURLAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return webUpdates;
                }
            }
            
            // appUpdateManifestDownloadURL is read only after the wait, when the lock is released.
            if(!downloadAppUpdateManifest(appUpdateManifestDownloadURL, APP_UPDATE_MANIFEST_FILE))
            {
                return webUpdates;
            }

            if (!appUpdateManifest.LoadManifest(APP_UPDATE_MANIFEST_FILE))
            {
                state.WebQueryError = true;
                return webUpdates;
            }

            if (!filterForUpdatedAppComponentsOnThisVersion(ref appUpdateManifest))
            {
                state.WebQueryError = true;
                return webUpdates;
            }

            webUpdates.ApplicationUpdates = appUpdateManifest.FileUpdates;
            webUpdates.ApplicationUpdateVersion = appUpdateManifest.Version;
            webUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.Application;
            webUpdates.IsValid = true;
            return webUpdates;
        }

        /// <summary>
        /// Empties the manifest's file list when the manifest version equals this build, is older,
        /// or can't be parsed. Then it drops files whose target already exists with a matching
        /// checksum, and saves the manifest back. Returns false only if the checksum loop or the
        /// save throws. An emptied list still returns true, meaning "valid, no updates".
        /// </summary>
        private bool filterForUpdatedAppComponentsOnThisVersion(ref NGAppUpdateManifest appUpdateManifest)
        {
            // The running version is the version number plus the build number, so version 2.1 with
            // build 300 gives "2.1.300".
            string appVersionNumber = GetApplicationVersionNumber() + "." + GetApplicationBuildNumber();

            if (appUpdateManifest.Version.Trim() == appVersionNumber.Trim())
            {
                appUpdateManifest.FileUpdates.Clear();
            }
            try
            {
                // Compares the versions as Version objects: for a running 2.1.300, manifest
                // "2.1.299" is cleared and "2.1.301" is kept. Text that Version can't parse also
                // clears the list.
                Version v1 = new Version(GetApplicationVersionNumber() + "." + GetApplicationBuildNumber());
                Version v2 = new Version(appUpdateManifest.Version);

                if (v2 < v1)
                {
                    appUpdateManifest.FileUpdates.Clear();
                }
            }
            catch (Exception)
            {
                appUpdateManifest.FileUpdates.Clear();
            }

            if (appUpdateManifest.FileUpdates.Count > 0)
            {
                // The loop runs over a copy because removing items from the list being enumerated
                // would throw InvalidOperationException.
                List<ApplicationUpdate> copyFileUpdates = new List<ApplicationUpdate>();
                copyFileUpdates.AddRange(appUpdateManifest.FileUpdates);

                try
                {
                    foreach (ApplicationUpdate update in copyFileUpdates)
                    {
                        FileInfo appUpdateFile = new FileInfo(update.AbsoluteTargetPath);
                        // The manifest checksum is lowercased and trimmed before it is compared
                        // with the file's MD5 hash; a missing target file is always kept as an
                        // update.
                        if (appUpdateFile.Exists && update.CheckSum.ToLower().Trim() == GetFileMD5HashHEX(appUpdateFile))
                        {
                            appUpdateManifest.FileUpdates.Remove(update);
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            try
            {
                // Saves even when the list is empty, so the stored manifest file always holds the
                // filtered result.
                appUpdateManifest.SaveManifest(APP_UPDATE_MANIFEST_FILE);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requests the full plug-in list using the same subscribe, request and wait pattern as the
        /// manifest query, with allPlugins as the lock object. It then splits the list into new and
        /// updated plug-ins. The result is valid even if both lists are empty; it is invalid only
        /// when the query was cancelled or failed.
        /// </summary>
        private WebUpdates getAllPluginUpdates()
        {
            WebUpdates webUpdates = new WebUpdates();

            if (state.WebQueryCancelled)
            {
                return webUpdates;
            }

            WebServiceManager wsManager = WebServiceManager.GetWebServiceManager();

            lock (allPlugins)
            {
                wsManager.AllPluginsListAvailableEvent += ws_AllPluginsListAvailableEvent;
                wsManager.GetAllPlugins();
                Monitor.Wait(allPlugins);
                wsManager.AllPluginsListAvailableEvent -= ws_AllPluginsListAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return webUpdates;
                }

                // Filtering runs while the lock is still held, so allPlugins is read before
                // another thread can lock it again.
                WebUpdates filteredWebUpdates = filterForNewAndUpdatedPlugins(allPlugins);
                webUpdates.NewPlugins = filteredWebUpdates.NewPlugins;
                webUpdates.PluginUpdates = filteredWebUpdates.PluginUpdates;
            }

            webUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugIn;
            webUpdates.IsValid = true;
            return webUpdates;
        }
        #endregion
    }
}
