// Stands in for the vendor's update web service (NGWebServiceManager.WebServiceManager).
// It answers from a local catalogue folder, the `file:` URL given to SetServiceUrl
// (the `preference/web-service/url` setting):
//   index.xml       <catalogue username="..." password="..." />: the credentials the service accepts
//   Plug-ins/       the plug-ins on offer (.scnplg files, PluginManager's format); the list is read from them
//   manifest.xml    the application update (NGAppUpdateManifest's form), when there is one
//   the files manifest.xml names; relative URLs are taken relative to the catalogue.
// The service is reachable when index.xml can be read and holds the credentials given to AuthenticateServer.
// Every query and download is answered on a worker thread, by the events the callers wait for.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NGSolutionGlobals;

namespace NGWebServiceManager
{
    public class WebServiceManager
    {
        private static readonly WebServiceManager _manager = new WebServiceManager();

        private Uri _serviceUri;
        private string _userName;
        private string _password;
        private volatile bool _downloadsCancelled;

        public static WebServiceManager GetWebServiceManager()
        {
            return _manager;
        }

        public delegate void WebServiceQueryStartedEventHandler(object sender, WebServiceQueryStartedEventArgs a);

        public delegate void URLAvailableEventHandler(object sender, URLAvailableEventArgs a);

        public delegate void LanguageListAvailableEventHandler(object sender, LanguageListAvailableEventArgs a);

        public delegate void PluginListAvailableEventHandler(object sender, PluginsListAvailableEventArgs a);

        public delegate void DownLoadListEventHandler(object sender, DownLoadListEventArgs a);

        public delegate void DownloadListProgressEventHandler(object sender, DownloadListProgressEventArgs a);

        public delegate void OnErrorEventHandler(object sender, ErrorEventArgs a);

        public event PluginListAvailableEventHandler AllPluginsListAvailableEvent;

        public event PluginListAvailableEventHandler PluginListByFamilyAvailableEvent;

        public event PluginListAvailableEventHandler PluginListByModelAvailableEvent;

        public event PluginListAvailableEventHandler PluginListByModelandFirmwareVersionAvailableEvent;

        public event URLAvailableEventHandler AppUpdateManifestURLAvailableEvent;

        public event DownLoadListEventHandler DownLoadListEvent;

        public event DownloadListProgressEventHandler DownloadListProgressEvent;

        /// <summary>
        /// Where a file is received before it is moved to its destination.
        /// </summary>
        public string TempDownloadFolder { get; set; }

        public void SetServiceUrl(string url)
        {
            Uri.TryCreate(url.TrimEnd('/') + "/", UriKind.Absolute, out _serviceUri);
        }

        public void AuthenticateServer(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        public bool CheckServiceAvailability()
        {
            return ReadIndex() != null;
        }

        public void GetAllPlugins()
        {
            AnswerPluginQuery(AllPluginsListAvailableEvent, plugin => true);
        }

        public void GetPluginListByFamily(string scannerFamily)
        {
            AnswerPluginQuery(PluginListByFamilyAvailableEvent, plugin => plugin.Family == scannerFamily);
        }

        public void GetPluginListByModel(string scannerModel)
        {
            AnswerPluginQuery(PluginListByModelAvailableEvent, plugin => plugin.Models.Contains(scannerModel));
        }

        public void GetPluginListByModelandFirmwareVersion(string scannerModel, string firmwareVersion)
        {
            AnswerPluginQuery(PluginListByModelandFirmwareVersionAvailableEvent, plugin => plugin.Models.Contains(scannerModel)
                && string.Equals(plugin.Firmware, firmwareVersion, StringComparison.OrdinalIgnoreCase));
        }

        public void GetAppUpdateManifestFileURL()
        {
            URLAvailableEventHandler handler = AppUpdateManifestURLAvailableEvent;
            Answer(() =>
            {
                URLAvailableEventArgs a = new URLAvailableEventArgs { URLAvailableStatus = WebServiceQueryStatus.TimedOut };
                if (ReadIndex() != null)
                {
                    Uri manifest = new Uri(_serviceUri, "manifest.xml");
                    a.URLAvailableStatus = WebServiceQueryStatus.WebServiceQueryCompleted;
                    a.AvailableURL = File.Exists(manifest.LocalPath) ? manifest.AbsoluteUri : null;
                }
                handler?.Invoke(this, a);
            });
        }

        /// <summary>
        /// Fetches each URL to its path; the URLs that cannot be fetched come back in InvalidUrls.
        /// </summary>
        public void DownloadList(Dictionary<string, string> downloadUrlAndPathList, long packageSize)
        {
            _downloadsCancelled = false;
            Answer(() =>
            {
                List<string> invalidUrls = new List<string>();
                RaiseDownloadStage(DownloadStage.DownloadStarted, invalidUrls);
                if (ReadIndex() == null)
                {
                    RaiseDownloadStage(DownloadStage.DownloadFailed, invalidUrls);
                    return;
                }
                Dictionary<string, FileInfo> sources = downloadUrlAndPathList.Keys.ToDictionary(url => url, Locate);
                long total = sources.Values.Where(source => source != null && source.Exists).Sum(source => source.Length);
                long done = 0;
                int item = 0;
                Stopwatch clock = Stopwatch.StartNew();
                foreach (KeyValuePair<string, string> download in downloadUrlAndPathList)
                {
                    if (_downloadsCancelled)
                    {
                        RaiseDownloadStage(DownloadStage.DownloadCancelled, invalidUrls);
                        return;
                    }
                    item++;
                    try
                    {
                        string received = Path.Combine(TempDownloadFolder, Path.GetRandomFileName());
                        string target = Path.GetFullPath(download.Value);
                        sources[download.Key].CopyTo(received);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Delete(target);
                        File.Move(received, target);
                        done += sources[download.Key].Length;
                    }
                    catch (Exception)
                    {
                        invalidUrls.Add(download.Key);
                        continue;
                    }
                    DownloadListProgressEvent?.Invoke(this, new DownloadListProgressEventArgs
                    {
                        downloadListProgressprogressCount = total == 0 ? 100 : (int)(done * 100 / total),
                        downloadListProgressWebItemNumber = item,
                        EstimatedTimeLeft = done == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(clock.Elapsed.Ticks * (total - done) / done),
                        DownloadCompleted = done,
                        PackageSize = packageSize
                    });
                }
                RaiseDownloadStage(DownloadStage.DownloadComplete, invalidUrls);
            });
        }

        public void CancelDownloads()
        {
            _downloadsCancelled = true;
        }

        private void RaiseDownloadStage(DownloadStage stage, List<string> invalidUrls)
        {
            DownLoadListEvent?.Invoke(this, new DownLoadListEventArgs { downloadListStatus = stage, InvalidUrls = invalidUrls });
        }

        private void AnswerPluginQuery(PluginListAvailableEventHandler handler, Func<ScannerPlugInVersion, bool> match)
        {
            Answer(() =>
            {
                PluginsListAvailableEventArgs a = new PluginsListAvailableEventArgs { uRLAvailableStatus = WebServiceQueryStatus.TimedOut };
                if (ReadIndex() != null)
                {
                    a.PluginVersionList = Directory.GetFiles(new Uri(_serviceUri, "Plug-ins").LocalPath, "*.scnplg").Select(ReadPlugin).Where(match).ToList();
                    a.uRLAvailableStatus = WebServiceQueryStatus.WebServiceQueryCompleted;
                }
                handler?.Invoke(this, a);
            });
        }

        private static ScannerPlugInVersion ReadPlugin(string file)
        {
            XElement plugin = XElement.Load(file);
            return new ScannerPlugInVersion
            {
                Family = (string)plugin.Attribute("family"),
                Name = (string)plugin.Attribute("name"),
                Type = (GlobalEnumerations.NGPluginTypes)Enum.Parse(typeof(GlobalEnumerations.NGPluginTypes), (string)plugin.Attribute("type")),
                Revision = (string)plugin.Attribute("revision"),
                Build = (int)plugin.Attribute("build"),
                Firmware = (string)plugin.Attribute("firmware"),
                SchemaVersion = (double)plugin.Attribute("schema-version"),
                Models = plugin.Elements("model").Select(model => model.Value).ToList(),
                Size = (new FileInfo(file).Length + 1023) / 1024,
                DownloadURL = new Uri(file).AbsoluteUri
            };
        }

        /// <summary>
        /// The catalogue file a URL names, relative URLs taken relative to the catalogue; null for no URL.
        /// </summary>
        private FileInfo Locate(string url)
        {
            Uri source;
            return Uri.TryCreate(_serviceUri, url, out source) ? new FileInfo(source.LocalPath) : null;
        }

        /// <summary>
        /// The catalogue's index, when the service is reachable and accepts the credentials; otherwise null.
        /// </summary>
        private XElement ReadIndex()
        {
            try
            {
                XElement index = XElement.Load(new Uri(_serviceUri, "index.xml").LocalPath);
                return (string)index.Attribute("username") == _userName && (string)index.Attribute("password") == _password ? index : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void Answer(ThreadStart answer)
        {
            new Thread(answer) { IsBackground = true }.Start();
        }
    }
}
