/*
 * Runs the web-update cycle for scanner plugins and application files: query, compare, download,
 * install, cancel and report. A plugin query subscribes to a WebServiceManager list event, sends
 * the request and blocks on the allPlugins monitor until it is pulsed. The returned list is then
 * split into new and newer-than-local plugins by comparing it with the PluginManager's local list.
 * Downloads go to the temp folder, or beside each target file with a ".123Update" suffix, and
 * installation runs on its own thread. Cancel methods set flags on the shared state object and
 * pulse the monitors so blocked waits wake, and each outcome is reported through NGEvents events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using NGPluginManager;
using NGSolutionGlobals;
using NGWebServiceManager;

namespace NGApplicationManager
{

    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        /// <summary>
        /// Combine the queries to check all the required plugins when the application has been downloaded.
        /// </summary>
        /// <param name="pluginFilterDictionary"></param>
        private void CheckPlugInsUpdatesByQueryForAsyncCalls(Object pluginFilterDictionary)
        {
            // The filter arrives as object so the method can serve as a thread start; anything
            // other than this dictionary type throws InvalidCastException here.
            Dictionary<PlugInQueryField, string> TempPluginFilterDictionary = (Dictionary<PlugInQueryField, string>)pluginFilterDictionary;

            string ScannerFamily, ScannerModel, ScannerFirmwareVersion;
            // TryGetValue leaves the out variable null when the key is absent, so the branches
            // below check ContainsKey before relying on any of these values.
            TempPluginFilterDictionary.TryGetValue(PlugInQueryField.FAMILY, out ScannerFamily);
            TempPluginFilterDictionary.TryGetValue(PlugInQueryField.MODEL, out ScannerModel);
            TempPluginFilterDictionary.TryGetValue(PlugInQueryField.FIRMWARE, out ScannerFirmwareVersion);
            WebUpdates updates = new WebUpdates();

            // A cancel that arrives before any request is sent still raises a Cancelled completion
            // event and resets the query state, so listeners are not left waiting.
            if (state.WebQueryCancelled)
            {
                CheckForUpdatesCompleteEventArgs cancelledEventArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.Cancelled);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(cancelledEventArgs);
                state.ResetWebQueryState();
                return;
            }

            // A model of "*" together with a firmware key selects the wildcard path, which matches
            // plugins by firmware prefix alone instead of querying by model.
            if ((TempPluginFilterDictionary.ContainsKey(PlugInQueryField.MODEL) && (TempPluginFilterDictionary.ContainsKey(PlugInQueryField.FIRMWARE))) && TempPluginFilterDictionary[PlugInQueryField.MODEL] == "*")
            {
                // Only firmware strings of at least 8 characters with no hyphen in their first 8
                // are matched. Shorter or hyphenated values fall through to a valid but empty
                // result.
                if (TempPluginFilterDictionary[PlugInQueryField.FIRMWARE].Length >= 8 && !TempPluginFilterDictionary[PlugInQueryField.FIRMWARE].Substring(0, 8).Contains("-"))
                {
                    // The full plugin list is fetched once and then narrowed locally; an invalid
                    // fetch leads to the invalid result in the else branch.
                    WebUpdates pluginUpdates = getAllPluginUpdates();
                    if (pluginUpdates.IsValid)
                    {
                        updates = new WebUpdates();
                        updates.IsValid = true;
                        foreach (ScannerPlugInVersion newPlugin in pluginUpdates.NewPlugins)
                        {
                            // Plugins are kept when the first five characters of their firmware
                            // match the scanner's, ignoring case. For example, firmware "abcde123"
                            // matches a plugin listing "ABCDE999" but not "ABCDF999". The length
                            // check above guarantees the scanner value has five characters.
                            if (ScannerFirmwareVersion.Substring(0, 5).ToUpper() == newPlugin.Firmware.Substring(0, 5).ToUpper())
                            {
                                updates.NewPlugins.Add(newPlugin);
                            }
                        }

                        // Update candidates are filtered with the same five-character firmware
                        // prefix rule as new plugins.
                        foreach (ScannerPlugInVersion updatePlugIn in pluginUpdates.PluginUpdates)
                        {
                            if (ScannerFirmwareVersion.Substring(0, 5).ToUpper() == updatePlugIn.Firmware.Substring(0, 5).ToUpper())
                            {
                                updates.PluginUpdates.Add(updatePlugIn);
                            }
                        }
                    }
                    else
                    {
                        updates = new WebUpdates();
                        updates.IsValid = false;
                    }
                }
                else
                {
                    // A wildcard model with a short or hyphenated firmware gives a valid result
                    // with empty lists, which leads to a Success event with nothing to install.
                    updates = new WebUpdates();
                    updates.IsValid = true;
                }
                updates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            }
            else if (TempPluginFilterDictionary.ContainsKey(PlugInQueryField.MODEL) && TempPluginFilterDictionary.ContainsKey(PlugInQueryField.FIRMWARE))
            {
                // Branch order sets precedence: model plus firmware, then model alone, then
                // family. If a dictionary holds both model and family keys, only the model is
                // queried.
                updates = GetPlugInsUpdatesForScnModelAndFW(ScannerModel, ScannerFirmwareVersion);
                updates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            }
            else if (TempPluginFilterDictionary.ContainsKey(PlugInQueryField.MODEL))
            {
                updates = GetPlugInsUpdatesForScnModel(ScannerModel);
                updates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            }
            else if (TempPluginFilterDictionary.ContainsKey(PlugInQueryField.FAMILY))
            {
                updates = GetPlugInsUpdatesForScnFamily(ScannerFamily);
                updates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            }

            // Invalid results are mapped to a completion code: cancellation is checked first, then
            // internet error, and any other failure is reported as UnknownError.
            if (updates.IsValid == false && state.WebQueryCancelled == true)
            {
                CheckForUpdatesCompleteEventArgs cancelledEventArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.Cancelled);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(cancelledEventArgs);
            }
            else if (updates.IsValid == false && state.WebQueryError == true)
            {
                CheckForUpdatesCompleteEventArgs errorEventArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.InternetError);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(errorEventArgs);
            }
            else if (updates.IsValid == false)
            {
                CheckForUpdatesCompleteEventArgs errorEventArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.UnknownError);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(errorEventArgs);
            }

            // Query flags are cleared before the success event is raised, so a handler that starts
            // a new query sees a fresh state.
            state.ResetWebQueryState();

            // The Success event is only raised for a valid result, so on failure listeners get
            // exactly one of the error or cancel events above.
            var e = new CheckForUpdatesCompleteEventArgs(updates.ApplicationUpdates, updates.NewPlugins, updates.PluginUpdates, GlobalEnumerations.CheckForUpdatesReturnCodes.Success);
            if (updates.IsValid)
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(e);
        }

        /// <summary>
        /// Check's the plugin for updates.
        /// </summary>
        /// <param name="scannerFamily">Takes in the scannerFamily to check for updates.</param>
        /// <returns></returns>
        private WebUpdates GetPlugInsUpdatesForScnFamily(string scannerFamily)
        {
            // When returned early, this object has no lists filled and IsValid is never set; the
            // caller's IsValid check then decides which failure event to raise.
            WebUpdates pluginUpdates = new WebUpdates();
            if (state.WebQueryCancelled)
            {
                return pluginUpdates;
            }
            WebServiceManager webServiceManager = WebServiceManager.GetWebServiceManager();

            // allPlugins serves both as the monitor and as the result the handler fills.
            // Monitor.Pulse needs the lock, so no pulse can be delivered before Wait releases it,
            // even if the reply arrives at once.
            lock (allPlugins)
            {
                webServiceManager.PluginListByFamilyAvailableEvent += ws_AllPluginsListAvailableEvent;
                webServiceManager.GetPluginListByFamily(scannerFamily);
                // Wait releases the lock and blocks until another thread pulses allPlugins, either
                // the list event path or CancelWebQuery. A reply that never comes and no cancel
                // leaves this thread blocked.
                Monitor.Wait(allPlugins);

                // The handler is removed right after waking, so it is not left attached for later
                // family queries.
                webServiceManager.PluginListByFamilyAvailableEvent -= ws_AllPluginsListAvailableEvent;

                // Cancel and error are checked after waking because CancelWebQuery pulses the same
                // monitor; without this check a cancelled wait would be treated as a reply.
                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return pluginUpdates;
                }
                // The raw list is split into plugins absent locally and plugins newer than the
                // local copy before being copied into the result.
                var plugins = filterForNewAndUpdatedPlugins(allPlugins);
                pluginUpdates.NewPlugins = plugins.NewPlugins;
                pluginUpdates.PluginUpdates = plugins.PluginUpdates;

            }
            pluginUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            pluginUpdates.IsValid = true;
            return pluginUpdates;
        }

        /// <summary>
        /// Get the list of updates for a scanner model.
        /// </summary>
        /// <param name="scannerModel"></param>
        /// <returns></returns>
        private WebUpdates GetPlugInsUpdatesForScnModel(string scannerModel)
        {
            // Same wait-on-allPlugins pattern as the family query, but driven by the model list
            // event and request.
            WebUpdates pluginUpdates = new WebUpdates();
            if (state.WebQueryCancelled)
            {
                return pluginUpdates;
            }
            WebServiceManager webServiceManager = WebServiceManager.GetWebServiceManager();

            lock (allPlugins)
            {
                // The handler is attached before the request is sent and while the lock is held,
                // so the reply's pulse cannot be lost.
                webServiceManager.PluginListByModelAvailableEvent += ws_AllPluginsListAvailableEvent;
                webServiceManager.GetPluginListByModel(scannerModel);
                Monitor.Wait(allPlugins);

                webServiceManager.PluginListByModelAvailableEvent -= ws_AllPluginsListAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return pluginUpdates;
                }
                var plugins = filterForNewAndUpdatedPlugins(allPlugins);
                pluginUpdates.NewPlugins = plugins.NewPlugins;
                pluginUpdates.PluginUpdates = plugins.PluginUpdates;
            }
            pluginUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            pluginUpdates.IsValid = true;
            return pluginUpdates;
        }

        /// <summary>
        /// Get the list of updates for a scanner model and firmware.
        /// </summary>
        /// <param name="scannerModel"></param>
        /// <param name="firmwareVersion"></param>
        /// <returns></returns>
        private WebUpdates GetPlugInsUpdatesForScnModelAndFW(string scannerModel, string firmwareVersion)
        {
            // Same wait-on-allPlugins pattern, using the model-and-firmware list event; the
            // returned object stays without IsValid set on cancel or error.
            WebUpdates pluginUpdates = new WebUpdates();
            if (state.WebQueryCancelled)
            {
                return pluginUpdates;
            }
            WebServiceManager webServiceManager = WebServiceManager.GetWebServiceManager();

            lock (allPlugins)
            {
                webServiceManager.PluginListByModelandFirmwareVersionAvailableEvent += ws_AllPluginsListAvailableEvent;
                webServiceManager.GetPluginListByModelandFirmwareVersion(scannerModel, firmwareVersion);
                // Wakes on either the reply or a cancel pulse; the state flags below tell the two
                // apart.
                Monitor.Wait(allPlugins);

                webServiceManager.PluginListByModelandFirmwareVersionAvailableEvent -= ws_AllPluginsListAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return pluginUpdates;
                }
                var plugins = filterForNewAndUpdatedPlugins(allPlugins);
                pluginUpdates.NewPlugins = plugins.NewPlugins;
                pluginUpdates.PluginUpdates = plugins.PluginUpdates;
            }
            pluginUpdates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate;
            pluginUpdates.IsValid = true;
            return pluginUpdates;
        }

        /// <summary>
        /// Splits the server's new-plugin list into plugins not installed locally and newer
        /// versions of installed ones. It first drops discontinued and, when a compatibility list
        /// exists, incompatible schema versions. Entries in allPlugins.PluginUpdates are not read;
        /// only NewPlugins feeds both output lists.
        /// </summary>
        private WebUpdates filterForNewAndUpdatedPlugins(WebUpdates allPlugins)
        {
            List<ScannerPlugInVersion> newPlugins = new List<ScannerPlugInVersion>();
            List<ScannerPlugInVersion> updatedPlugins = new List<ScannerPlugInVersion>();
            List<ScannerFamily> localPlugins = PluginManager.GetPluginManager().GetLocalPluginList();

            // Discontinued entries are excluded by their FullNameEx, before any version check.
            List<ScannerPlugInVersion> filteredNewPlugins = allPlugins.NewPlugins.Where(o => (!GetDiscontinuedPlugins.Contains(o.FullNameEx))).ToList();
            // Check If the plugin version is Compatible, only if the Compatible versions are valid
            try
            {
                // With a null or empty compatibility list no schema filtering is done. If the
                // filter throws, the assignment never happens and the list stays as filtered by
                // discontinuation only.
                if (GetCompatiblePluginVersions != null && GetCompatiblePluginVersions.Count > 0)
                {
                    // Schema versions are formatted with four decimals in invariant culture before
                    // parsing, so 1.5 becomes "1.5000" and is compared as Version 1.5000 against
                    // the compatible set.
                    filteredNewPlugins = filteredNewPlugins.Where(o => GetCompatiblePluginVersions.Contains(new Version(o.SchemaVersion.ToString("0.0000", CultureInfo.InvariantCulture)))).ToList();
                }
            }
            catch (Exception)
            { 
            }

            foreach (ScannerPlugInVersion availablePlugin in filteredNewPlugins)
            {
                // A new ScannerFamily is searched with IndexOf, which uses Equals, so the family
                // is found only if ScannerFamily equality matches on the family value. A family
                // not present locally makes the plugin new.
                int pluginFamilyIndex = localPlugins.IndexOf(new ScannerFamily(availablePlugin.Family));
                if (pluginFamilyIndex >= 0)
                {
                    // The comparison key carries family, name and type; a plugin with the same
                    // name but another type is not found and is listed as new.
                    ScannerPlugIn pluginForComparison = new ScannerPlugIn(availablePlugin.Family, availablePlugin.Name);
                    pluginForComparison.Type = availablePlugin.Type;
                    int pluginIndex = localPlugins[pluginFamilyIndex].ScannerPlugInList.IndexOf(pluginForComparison);
                    if (pluginIndex >= 0)
                    {
                        bool versionComparisonResult = false;
                        // Local versions are walked in dictionary order. The first local revision
                        // that the available one exceeds marks it as an update. An equal revision
                        // settles the case by build number, and a lower one moves on to the next
                        // local version.
                        foreach (ScannerPlugInVersion localPlugIn in localPlugins[pluginFamilyIndex].ScannerPlugInList[pluginIndex].ScannerPlugInVersionList.Values)
                        {
                            // Revisions are compared as strings, not numerically: "2.1" is greater
                            // than "2.0", and "10.0" sorts below "9.0".
                            if (string.Compare(availablePlugin.Revision, localPlugIn.Revision) > 0)
                            {
                                updatedPlugins.Add(availablePlugin);
                                versionComparisonResult = true;
                                break;
                            }
                            
                            else if (string.Compare(availablePlugin.Revision, localPlugIn.Revision) == 0) 
                            {
                              // Same revision: the plugin counts as an update only if its build is
                              // higher. For example, local build 5 and available build 7 gives an
                              // update, while build 5 again gives nothing. Either way the
                              // comparison ends here.
                              if(availablePlugin.Build > localPlugIn.Build)
                              {
                                  updatedPlugins.Add(availablePlugin);
                                  versionComparisonResult = true;
                                  break;
                              }
                              else
                              {
                                  versionComparisonResult = true;
                                  break;
                              }    
                            }
                        }

                        // Reached only when no local version settled the case, meaning every local
                        // revision compared greater than the available one.
                        if (!versionComparisonResult)
                        {
                            //if the comparison resulted in inconclusive result, add it to updated plugins list only when it is newer than the oldest local version
                            if (string.Compare(availablePlugin.Revision, localPlugins[pluginFamilyIndex].ScannerPlugInList[pluginIndex].ScannerPlugInVersionList.Last().Value.Revision) > 0)
                                updatedPlugins.Add(availablePlugin);
                        }
                    }
                    else
                    {
                        // A known family without this plugin name and type means the plugin is new
                        // to this machine.
                        newPlugins.Add(availablePlugin);
                    }
                }
                else
                {
                    newPlugins.Add(availablePlugin);
                }
            }
            // The result is always marked valid; failures of the query itself are handled by the
            // callers before this is reached.
            return new WebUpdates() { NewPlugins = newPlugins, PluginUpdates = updatedPlugins, CurrentType = GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate, IsValid = true };
        }

        /// <summary>
        /// Cancels all the ongoing web queries being currently executed.
        /// </summary>
        private void CancelWebQuery()
        {
            // The flag is set before pulsing so every waiter that wakes sees the cancel and
            // returns instead of reading the lists.
            state.WebQueryCancelled = true;
            // PulseAll must be called while holding the lock, otherwise it throws
            // SynchronizationLockException. Each of the three monitors used by blocking waits is
            // woken in turn.
            lock (allPlugins)
            {
                Monitor.PulseAll(allPlugins);
            }

            lock (appUpdateManifest)
            {
                Monitor.PulseAll(appUpdateManifest);
            }

            lock (appUpdateManifestDownloadURL)
            {
                Monitor.PulseAll(appUpdateManifestDownloadURL);
            }
        }

        /// <summary>
        /// Downloads the queried updates asyncronously and raises an event when done.
        /// webupdates can contain the application updates list or the new and updating plugin lists
        /// and based on the webupdates passed all the required updates are downloaded to temp location.
        /// </summary>
        /// <param name="webUpdates"></param>
        private void DownloadUpdatesAsync(WebUpdates webUpdates, GlobalEnumerations.WebUpdateFileTypes DownloadType)
        {
            // Builds a URL-to-local-path map for the requested update type and hands it with a
            // total byte count to DownloadList. Completion is reported through the download events
            // registered at the end.
            long totalDownloadSize = 0;
            Dictionary<string, string> downLoadurlAndPathListForPlugins = new Dictionary<string, string>();

            // Trailing backslashes are trimmed and one separator is added. Without a trailing
            // separator, combining a base Uri with a file name would replace the last folder
            // instead of appending to it.
            string tempPath = Paths.Temp.TrimEnd('\\') + Path.DirectorySeparatorChar.ToString();

            switch (DownloadType)
            {
                case GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallation:
                    foreach (ScannerPlugInVersion newPlugIn in webUpdates.NewPlugins)
                    {
                        // Plugins with an empty DownloadURL are not downloaded but recorded in
                        // corruptedPluginList, which later install events report.
                        if (newPlugIn.DownloadURL != "")
                        {
                            // The file name is the last URL segment, unescaped. A URL ending in
                            // "My%20Plugin.zip" is saved as "My Plugin.zip" in the temp folder,
                            // which is the same path installPluginsAsync later looks for.
                            Uri destinationPathUri = new Uri(new Uri(tempPath), Uri.UnescapeDataString(new Uri(newPlugIn.DownloadURL).Segments[new Uri(newPlugIn.DownloadURL).Segments.Length - 1]));
                            // Dictionary.Add throws on a duplicate key, so two plugins with the
                            // same DownloadURL stop the method here.
                            downLoadurlAndPathListForPlugins.Add(newPlugIn.DownloadURL, destinationPathUri.LocalPath);
                        }
                        else
                        {
                            corruptedPluginList.Add(newPlugIn);
                        }
                    }
                    // The size total covers the whole list, including any entries skipped for
                    // having an empty URL.
                    totalDownloadSize = totalDownloadSize + GetTotalPlugInsSize(webUpdates.NewPlugins);
                    break;

                case GlobalEnumerations.WebUpdateFileTypes.PlugInsUpdate:
                    foreach (ScannerPlugInVersion updatePlugIn in webUpdates.PluginUpdates)
                    {
                        if (updatePlugIn.DownloadURL != "")
                        {
                            Uri destinationPathUri = new Uri(new Uri(tempPath), Uri.UnescapeDataString(new Uri(updatePlugIn.DownloadURL).Segments[new Uri(updatePlugIn.DownloadURL).Segments.Length - 1]));
                            downLoadurlAndPathListForPlugins.Add(updatePlugIn.DownloadURL, destinationPathUri.LocalPath);
                        }
                        else
                        {
                            corruptedPluginList.Add(updatePlugIn);
                        }
                    }
                    totalDownloadSize = totalDownloadSize + GetTotalPlugInsSize(webUpdates.PluginUpdates);
                    break;
                case GlobalEnumerations.WebUpdateFileTypes.AppUpdate:
                    foreach (ApplicationUpdate appUpdate in webUpdates.ApplicationUpdates)
                    {
                        // Application files with an empty source or target path are skipped
                        // silently; they are not added to corruptedPluginList.
                        if (appUpdate.AbsoluteSourcePath != "" && appUpdate.AbsoluteTargetPath != "")
                        {
                            // Files are downloaded beside their target with a ".123Update" suffix.
                            // Install, restore and cancel all look for this suffix, so the naming
                            // must stay the same in each place.
                            downLoadurlAndPathListForPlugins.Add(appUpdate.AbsoluteSourcePath, appUpdate.AbsoluteTargetPath + ".123Update");
                        }
                    }
                    totalDownloadSize = totalDownloadSize + GetTotalAppUpdatesSize((webUpdates.ApplicationUpdates));
                    break;
                case GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate:
                    // New and updated plugins are merged into one list so a single DownloadList
                    // call covers both, and the reported total covers both.
                    List<ScannerPlugInVersion> combinedPlugInList = new List<ScannerPlugInVersion>();
                    combinedPlugInList.AddRange(webUpdates.NewPlugins);
                    combinedPlugInList.AddRange(webUpdates.PluginUpdates);
                    foreach (ScannerPlugInVersion plugIn in combinedPlugInList)
                    {
                        if (plugIn.DownloadURL != "")
                        {
                            Uri destinationPathUri = new Uri(new Uri(tempPath), Uri.UnescapeDataString(new Uri(plugIn.DownloadURL).Segments[new Uri(plugIn.DownloadURL).Segments.Length - 1]));
                            downLoadurlAndPathListForPlugins.Add(plugIn.DownloadURL, destinationPathUri.LocalPath);
                        }
                        else
                        {
                            corruptedPluginList.Add(plugIn);
                        }
                    }
                    totalDownloadSize = totalDownloadSize + GetTotalPlugInsSize(combinedPlugInList);
                    break;
            }
            // With nothing to download, Success is raised right away and no web-service handlers
            // are attached, so no completion event would follow otherwise.
            if (downLoadurlAndPathListForPlugins.Count == 0)
            {
                NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.Success));
                state.ResetWebDownloadState();
                return;
            }
            // State is cleared before the download starts so flags left over from an earlier
            // download cannot end this one.
            state.ResetWebDownloadState();

            // Register for events and begin download
            WebServiceManager.GetWebServiceManager().DownLoadListEvent += ws_DownLoadListEvent;
            WebServiceManager.GetWebServiceManager().DownloadListProgressEvent += ws_DownloadListProgressEvent;
            // The handlers attached just above are detached in resetFileDownLoadState, which must
            // run after each download so later downloads do not stack handlers.
            WebServiceManager.GetWebServiceManager().DownloadList(downLoadurlAndPathListForPlugins, totalDownloadSize);
        }

        /// <summary>
        /// Downloads and application update manifest and returns with the completion value
        /// whether the task was done successfully or not.
        /// </summary>
        /// <param name="downloadFromURL"></param>
        /// <param name="downloadToURL"></param>
        /// <returns></returns>
        private bool downloadAppUpdateManifest(string downloadFromURL, string downloadToURL)
        {
            // A null source sets the download-error flag and fails at once, without touching the
            // web service.
            if (downloadFromURL == null)
            {
                state.WebDownloadError = true;
                return false;
            }

            WebServiceManager wsManager = WebServiceManager.GetWebServiceManager();

            Dictionary<string, string> downLoadurlAndPathListForPlugins = new Dictionary<string, string>();
            downLoadurlAndPathListForPlugins.Add(downloadFromURL, downloadToURL);

            // Download the manifest and overwrite the current manifest
            lock (appUpdateManifest)
            {
                state.ResetWebDownloadState();
                wsManager.DownLoadListEvent += ws_AppUpdateManifestDownLoadEvent;
                // The manifest is downloaded through the same list API as plugins, as a one-entry
                // map with a fixed size figure.
                wsManager.DownloadList(downLoadurlAndPathListForPlugins, 25000L);

                Monitor.Wait(appUpdateManifest);
                wsManager.DownLoadListEvent -= ws_AppUpdateManifestDownLoadEvent;

                // A cancelled or failed download returns false while still holding the lock. The
                // handler has already been detached above, so an early return leaves no handler
                // behind.
                if (state.CancelState || state.ErrorState)
                {
                    return false;
                }
            }

            // The download can report completion without an error and still have produced no file.
            // Checking the target file turns that case into a download error.
            if (!File.Exists(downloadToURL))

            {
                state.WebDownloadError = true;
                return false;
            }
            return true;
        }

        #region ResetState
        /// <summary>
        /// Detaches the handlers added in DownloadUpdatesAsync and clears download flags; without
        /// it each later download would call the handlers once more per earlier download.
        /// </summary>
        private void resetFileDownLoadState()
        {
            // Unregister from scanner events
            WebServiceManager.GetWebServiceManager().DownLoadListEvent -= ws_DownLoadListEvent;
            WebServiceManager.GetWebServiceManager().DownloadListProgressEvent -= ws_DownloadListProgressEvent;
            state.ResetWebDownloadState();
        }
        #endregion

        /// <summary>
        /// Cancels the download of the updates and planns down the changes done and does the requeired cleanup.
        /// </summary>
        private void CancelWebDownloads()
        {
            // The flag is set before cancelling so download callbacks that follow can see that the
            // stop was requested.
            state.WebDownloadCancelled = true;

            // Cancel plugin downloads
            WebServiceManager.GetWebServiceManager().CancelDownloads();
            
            // Cancel application updates download; 
            RestoreAppUpdateChangesAndCleanUp(new List<ApplicationUpdate>());
        }

        /// <summary>
        /// Install the updates async based on the type of updates passed and does the required Installation and does the cleanup of the files.
        /// </summary>
        /// <param name="updatesList"></param>
        /// <param name="InstallType"></param>
        /// <returns></returns>
        private bool InstallUpdatesAsync(object updatesList, GlobalEnumerations.WebUpdateFileTypes InstallType)
        {
            // Install flags are reset before choosing a worker, so a cancel or error from an
            // earlier run cannot leak into this one.
            state.ResetInstallationState();
            ParameterizedThreadStart asyncCall = null;
            switch (InstallType)
            {
                case GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallation:
                case GlobalEnumerations.WebUpdateFileTypes.PlugInsUpdate:
                case GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate:
                    asyncCall = new ParameterizedThreadStart(installPluginsAsync);
                    break;
                // Restoring a backup goes through the same worker as an application update.
                case GlobalEnumerations.WebUpdateFileTypes.RestoreBackup:
                case GlobalEnumerations.WebUpdateFileTypes.AppUpdate:
                    asyncCall = new ParameterizedThreadStart(installAppUpdatesAsync);
                    break;
                // An unknown type returns false and starts no thread, so no install events are
                // raised.
                default:
                    return false;
            }

            Thread installUpdatesThread = new Thread(asyncCall);
            // The worker copies the caller's culture and UI culture so text and numbers in its
            // events are formatted the same as on the calling thread.
            installUpdatesThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            installUpdatesThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Returns as soon as the thread starts; the result of the install arrives only through
            // InstallUpdateEventRaiser events.
            installUpdatesThread.Start(updatesList);
            return true;
        }

        /// <summary>
        /// Install the application updates.
        /// </summary>
        /// <param name="appUpdatesList"></param>
        private void installAppUpdatesAsync(Object appUpdatesList)
        {
            // Checks that every downloaded ".123Update" file matches its checksum, then saves the
            // list as the update manifest. Any mismatch, a cancel or a save failure rolls back
            // through RestoreAppUpdateChangesAndCleanUp.
            List<ApplicationUpdate> appUpdateList = (List<ApplicationUpdate>)appUpdatesList;
            bool updateComplete = false;

            //Raise Install Status - In Progress
            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.InProgress, GlobalEnumerations.WebUpdateFileTypes.AppUpdate, updateComplete, corruptedPluginList));
            // An empty list still raises InProgress followed by Success, with updateComplete left
            // false.
            if (appUpdateList.Count == 0)
            {
                NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Success, GlobalEnumerations.WebUpdateFileTypes.AppUpdate, updateComplete, corruptedPluginList));
                return;
            }

            foreach (ApplicationUpdate appUpdate in appUpdateList)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(appUpdate.AbsoluteTargetPath + ".123Update");
                // The file must exist and its MD5 hex string must equal the expected checksum
                // after that is lowercased and trimmed. A missing file counts as corrupted.
                if (fileInfo.Exists && GetFileMD5HashHEX(fileInfo) == appUpdate.CheckSum.ToLower().Trim())
                {
                    // Progress is index times 100 divided by count, using integer division. For 3
                    // files this reports 0, 33 and 66, so progress events never reach 100.
                    NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs((appUpdateList.IndexOf(appUpdate) * 100 / appUpdateList.Count), appUpdateList.IndexOf(appUpdate), appUpdate.AbsoluteTargetPath, GlobalEnumerations.IOReturnCodes.Success));
                }
                else
                {
                    state.InstallationError = true;
                    NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs((appUpdateList.IndexOf(appUpdate) * 100 / appUpdateList.Count), appUpdateList.IndexOf(appUpdate), appUpdate.AbsoluteTargetPath, GlobalEnumerations.IOReturnCodes.Corrupted));
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Error, GlobalEnumerations.WebUpdateFileTypes.AppUpdate, updateComplete, corruptedPluginList));
                    // The first bad file ends the whole run: one Error event, then every
                    // ".123Update" file listed in the manifest on disk is removed.
                    RestoreAppUpdateChangesAndCleanUp(appUpdateList);
                    return;
                }

                // Cancellation is checked after each verified file, so a cancel takes effect
                // between files and not during a hash.
                if (state.InstallationCancelled == true)
                {
                    RestoreAppUpdateChangesAndCleanUp(appUpdateList);
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Cancelled, GlobalEnumerations.WebUpdateFileTypes.AppUpdate, updateComplete, corruptedPluginList));
                    return;
                }
            }

            try
            {
                // The manifest is written only after every file has passed. updateComplete turns
                // true only if the save succeeds, and that flag is carried in the Success event.
                appUpdateManifest.FileUpdates = appUpdateList;
                appUpdateManifest.SaveManifest(APP_UPDATE_MANIFEST_FILE);
                updateComplete = true;
            }
            catch (Exception)
            {
                // A save failure is reported as Error and the side files are rolled back, so a
                // half-written manifest is never left alongside them.
                state.InstallationError = true;
                NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Error, GlobalEnumerations.WebUpdateFileTypes.AppUpdate, updateComplete, corruptedPluginList));
                RestoreAppUpdateChangesAndCleanUp(appUpdateList);
                return;
            }

            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Success, GlobalEnumerations.WebUpdateFileTypes.AppUpdate, updateComplete, corruptedPluginList));
        }

        /// <summary>
        /// Restore the updated version of application to the backup version when failed to install the application.
        /// </summary>
        /// <param name="updates"></param>
        private void RestoreAppUpdateChangesAndCleanUp(List<ApplicationUpdate> updates)
        {
            // Loads the manifest from disk and deletes each listed ".123Update" file. Load or
            // delete errors are swallowed, and the finally block still clears the in-memory list
            // and deletes the manifest file.
            try
            {
                // Load the app manifest and remove all the .123updates
                appUpdateManifest.LoadManifest(APP_UPDATE_MANIFEST_FILE);
                // The first delete that throws ends this loop; later files in the manifest are
                // then left in place, but the finally block still runs.
                foreach (ApplicationUpdate updatedFile in appUpdateManifest.FileUpdates)
                {
                    File.Delete(updatedFile.AbsoluteTargetPath + ".123Update");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // try to Clean up the manifest and the .123update
                try
                {
                    // Clearing the in-memory list keeps CancelInstallation from trying to delete
                    // the same files later.
                    appUpdateManifest.FileUpdates.Clear();
                    File.Delete(APP_UPDATE_MANIFEST_FILE);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Installs the list of plugins async and installs the plugins required.
        /// </summary>
        /// <param name="plugInsList"></param>
        private void installPluginsAsync(Object plugInsList)
        {
            // The list is cast from the thread argument; a list of any other type throws here on
            // the worker thread.
            List<ScannerPlugInVersion> pluginList = (List<ScannerPlugInVersion>)plugInsList;
            updateCorruptedPluginListWithInvalidUrls(pluginList);
            int count = 0;
            // Errors do not stop the loop: each plugin is tried, failures set InstallationError
            // and may be added to corruptedPluginList, and one final Error or Success event
            // follows.
            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.InProgress, GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate, false, corruptedPluginList));
            foreach (ScannerPlugInVersion plugin in pluginList)
            {
                string pluginSource = plugin.DownloadURL;

                // Check if the installation state has changed due to space issue etc.
                if (state.InstallationCancelled == true)
                {
                    cleanUpTempPlugIns(pluginList);
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Cancelled, GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate, false, corruptedPluginList));
                    return;
                }

                //to display no. that no. is completed
                count++;

                // A source that is not a well-formed URI, including an empty string, is reported
                // as an invalid file with the placeholder name "Invalid Path".
                if (!Uri.IsWellFormedUriString(pluginSource, UriKind.RelativeOrAbsolute))
                {
                    state.InstallationError = true;
                    NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs((count * 100 / pluginList.Count), count, "Invalid Path", GlobalEnumerations.IOReturnCodes.FileInvaid));
                }
                else if (invalidUrls.IndexOf(pluginSource) != -1)
                {
                    state.InstallationError = true;
                }
                else
                {
                    string[] downloadedPlugPath = new Uri(pluginSource).Segments;
                    // The temp path is rebuilt from the unescaped last URL segment, the same
                    // naming DownloadUpdatesAsync used, so a plugin that was never downloaded
                    // shows up as a missing file.
                    if (File.Exists(Paths.Temp + "\\" + Uri.UnescapeDataString(downloadedPlugPath[downloadedPlugPath.Length - 1])))
                    {
                        string errorMsg;
                        // A failed import marks the plugin as corrupted but does not raise a
                        // progress event; errorMsg is not used further.
                        if (ImportPlugin(Paths.Temp + "\\" + Uri.UnescapeDataString(downloadedPlugPath[downloadedPlugPath.Length - 1]), out errorMsg) != GlobalEnumerations.IOReturnCodes.Success)
                        {
                            state.InstallationError = true;
                            corruptedPluginList.Add(plugin);
                        }

                    }
                    else
                    {
                        state.InstallationError = true;
                        NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs((count * 100 / pluginList.Count), count, downloadedPlugPath[downloadedPlugPath.Length - 1], GlobalEnumerations.IOReturnCodes.FileInvaid));
                    }
                }
                
            }

            // Temp files are deleted whether or not the installs succeeded, so a later run
            // downloads them again.
            cleanUpTempPlugIns(pluginList);

            if (state.InstallationError)
            {
                NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Error, GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate, false, corruptedPluginList));
                return;
            }
            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(GlobalEnumerations.InstallStates.Success, GlobalEnumerations.WebUpdateFileTypes.PlugInsInstallationAndUpdate, false, corruptedPluginList));
        }

        /// <summary>
        /// Clean up the damaged plugins by try to delete the file.
        /// </summary>
        /// <param name="plugInsList"></param>
        private void cleanUpTempPlugIns(List<ScannerPlugInVersion> plugInsList)
        {
            // Each deletion has its own try, so a bad URL or a locked file skips only that plugin
            // and cleanup goes on with the rest.
            foreach (ScannerPlugInVersion plugin in plugInsList)
            {
                try
                {
                    // The file name comes from the unescaped last URL segment to match the temp
                    // name used during download and install.
                    string[] tempPlugPath = new Uri(plugin.DownloadURL).Segments; // Path.GetFileName is not serving the purpose here
                    File.Delete(Paths.Temp + "\\" + Uri.UnescapeDataString(tempPlugPath[tempPlugPath.Length - 1]));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Cancel the installation process.
        /// </summary>
        private void CancelInstallation()
        {
            // Removes ".123Update" side files listed in the in-memory manifest and then the
            // manifest file. Delete errors are ignored, so cancelling always reaches the flag
            // below.
            if (appUpdateManifest != null)
            {
                // delete the temp updated files
                foreach (ApplicationUpdate updatedFile in appUpdateManifest.FileUpdates)
                {
                    if (File.Exists(updatedFile.AbsoluteTargetPath + ".123Update"))
                    {
                        try
                        {
                            File.Delete(updatedFile.AbsoluteTargetPath + ".123Update");
                        }
                        catch
                        {
                        }
                    }
                }
                if (File.Exists(APP_UPDATE_MANIFEST_FILE))
                {
                    try
                    {
                        File.Delete(APP_UPDATE_MANIFEST_FILE);
                    }
                    catch
                    {
                    }
                }
            }
            // The flag is set last; a running install worker notices it only at its next check,
            // between files or plugins.
            state.InstallationCancelled = true;
        }

        /// <summary>
        /// Generate the Activity Report of the query checked conducted.
        /// </summary>
        /// <param name="webUpdates"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool GenerateCheckForUpdatesActivityReport(WebUpdates webUpdates, string fileName)
        {
            // webUpdates is passed by ref, so any change made here, including corrupted plugins,
            // also reaches the caller's variable.
            modifyWebUpdatesWithCorruptedPlugins(ref webUpdates);

            try
            {
                //If the File does not exist, create and save the file and time.
                if (!File.Exists(GetUpdateHistoryFilePath()))
                {
                    UpdateCheckForUpdateHistory(webUpdates);
                }

                if (File.Exists(GetUpdateHistoryFilePath()))
                {
                    // The history file is copied to fileName and any existing file there is
                    // overwritten.
                    File.Copy(GetUpdateHistoryFilePath(), fileName, true);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                // Any failure while creating or copying the history gives false instead of
                // throwing.
                return false;
            }

        }
    }
}
