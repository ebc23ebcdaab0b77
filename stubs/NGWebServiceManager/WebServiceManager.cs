using System;
using System.Collections.Generic;

namespace NGWebServiceManager
{
    public class WebServiceManager
    {
        public static WebServiceManager GetWebServiceManager()
        {
            throw new NotImplementedException();
        }

        public event WebServiceManager.PluginListAvailableEventHandler AllPluginsListAvailableEvent;

        public event WebServiceManager.URLAvailableEventHandler AppUpdateManifestURLAvailableEvent;

        public event WebServiceManager.DownLoadListEventHandler DownLoadListEvent;

        public event WebServiceManager.DownloadListProgressEventHandler DownloadListProgressEvent;

        public void CancelDownloads()
        {
            throw new NotImplementedException();
        }

        public event WebServiceManager.PluginListAvailableEventHandler PluginListByFamilyAvailableEvent;

        public event WebServiceManager.PluginListAvailableEventHandler PluginListByModelAvailableEvent;

        public event WebServiceManager.PluginListAvailableEventHandler PluginListByModelandFirmwareVersionAvailableEvent;

        public void AuthenticateServer(string userName, string password)
        {
            throw new NotImplementedException();
        }

        public bool CheckServiceAvailability()
        {
            throw new NotImplementedException();
        }

        public void DownloadList(Dictionary<string, string> downloadUrlAndPathList, long timeout)
        {
            throw new NotImplementedException();
        }

        public void GetAllPlugins()
        {
            throw new NotImplementedException();
        }

        public void GetAppUpdateManifestFileURL()
        {
            throw new NotImplementedException();
        }

        public void GetPluginListByFamily(string scannerFamily)
        {
            throw new NotImplementedException();
        }

        public void GetPluginListByModel(string scannerModel)
        {
            throw new NotImplementedException();
        }

        public void GetPluginListByModelandFirmwareVersion(string scannerModel, string firmwareVersion)
        {
            throw new NotImplementedException();
        }

        public void SetServiceUrl(string url)
        {
            throw new NotImplementedException();
        }

        public string TempDownloadFolder { get; set; }

        public delegate void WebServiceQueryStartedEventHandler(object sender, WebServiceQueryStartedEventArgs a);

        public delegate void URLAvailableEventHandler(object sender, URLAvailableEventArgs a);

        public delegate void LanguageListAvailableEventHandler(object sender, LanguageListAvailableEventArgs a);

        public delegate void PluginListAvailableEventHandler(object sender, PluginsListAvailableEventArgs a);

        public delegate void DownLoadListEventHandler(object sender, DownLoadListEventArgs a);

        public delegate void DownloadListProgressEventHandler(object sender, DownloadListProgressEventArgs a);

        public delegate void OnErrorEventHandler(object sender, ErrorEventArgs a);
    }
}
