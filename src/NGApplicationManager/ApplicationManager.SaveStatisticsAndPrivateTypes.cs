using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Linq;
using NGValidator;
using System.Net.NetworkInformation;
using System.ServiceProcess;

using System.Windows.Forms;


using NGWebServiceManager;
using NGStatistics;
using NGSFDManager;
using NGPluginManager;
using NGScannerCommunication;


using NGSolutionGlobals;
using System.Windows.Media.Imaging;
using System.Windows;


using NGSynapseCodec;
using NGMDFCodec;

using NGApplicationManager.Properties;
using NGEmailClient;

using System.Globalization;
using Microsoft.Win32;
using NGDLParsingCodec;
using NGVendor;
using NGUDIParsingCodec;

namespace NGApplicationManager
{    
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {      
        #region ITerminalCommands Members
        
        #region Scanner Tools

        #region Scanner Statistics

        /// <summary>
        /// Builds the statistics XML in memory, checks disk space, writes it to Filename and
        /// appends a self hash. Failures come back as an IOReturnCodes value rather than an
        /// exception. Scanner.Filename and the recent file list are updated only after the hash has
        /// been added.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveScannerStatistics(StatScanner Scanner, string Filename)
        {
            try
            {
                //Create the scanner statistics XML file
                XmlDocument ScannerStatXML = new XmlDocument();
                XmlDeclaration Declaration = ScannerStatXML.CreateXmlDeclaration("1.0", null, null);
                ScannerStatXML.AppendChild(Declaration);
                XmlElement RootElement = ScannerStatXML.CreateElement("scanner-statistics");
                ScannerStatXML.AppendChild(RootElement);

                //Add the metadata
                XmlElement MetadataElement = ScannerStatXML.CreateElement("metadata");
                RootElement.AppendChild(MetadataElement);
                XmlElement PluginElement = ScannerStatXML.CreateElement("plug-in");
                // A null Plugin throws here. The outer catch turns that into FileError, and no
                // file is written.
                PluginElement.InnerText = Scanner.Plugin.FullNameEx;
                XmlElement ModelElement = ScannerStatXML.CreateElement("model");
                ModelElement.InnerText = Scanner.Model;
                XmlElement SerialNumberElement = ScannerStatXML.CreateElement("serial-number");
                SerialNumberElement.InnerText = Scanner.SerialNumber;
                XmlElement FirmwareElement = ScannerStatXML.CreateElement("firmware");
                FirmwareElement.InnerText = Scanner.Firmware;
                XmlElement ConfigFileNameElement = ScannerStatXML.CreateElement("config-name");
                ConfigFileNameElement.InnerText = Scanner.ConfigName;
                XmlElement DateofManuElement = ScannerStatXML.CreateElement("date-of-manu");
                DateofManuElement.InnerText = Scanner.DateOfManu;
                XmlElement TimestampElement = ScannerStatXML.CreateElement("time-stamp");
                // The timestamp always uses the fixed dd/MM/yyyy HH:mm:ss pattern with the
                // invariant culture, so the file does not depend on the machine's regional
                // settings. Readers must parse it with the same pattern.
                TimestampElement.InnerText = Scanner.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                XmlElement NotesElement = ScannerStatXML.CreateElement("notes");
                NotesElement.InnerText = Scanner.Notes;

                // The order of these appends sets the order of the metadata children in the saved
                // file.
                MetadataElement.AppendChild(PluginElement);
                MetadataElement.AppendChild(ModelElement);
                MetadataElement.AppendChild(SerialNumberElement);
                MetadataElement.AppendChild(FirmwareElement);
                MetadataElement.AppendChild(ConfigFileNameElement);
                MetadataElement.AppendChild(DateofManuElement);
                MetadataElement.AppendChild(TimestampElement);
                MetadataElement.AppendChild(NotesElement);

                //Add the attribute list
                XmlElement AttributeListElement = ScannerStatXML.CreateElement("attrib_list");
                RootElement.AppendChild(AttributeListElement);

                GlobalEnumerations.IOReturnCodes returnStatus;

                //Create the attribute list
                foreach (StatItem statItem in Scanner.Statistics.Values)
                {
                    XmlElement AttributeElement = ScannerStatXML.CreateElement("attribute");

                    XmlElement IDElement = ScannerStatXML.CreateElement("id");
                    IDElement.InnerText = statItem.ID;

                    XmlElement DataTypeElement = ScannerStatXML.CreateElement("datatype");

                    XmlElement ValueElement = ScannerStatXML.CreateElement("value");

                    //Use the Actual data to store statistics, 
                    if (statItem.DataType == GlobalEnumerations.StatDataTypes.DynamicEvents 
                        || statItem.DataType == GlobalEnumerations.StatDataTypes.DynamicDowntime 
                        || statItem.DataType == GlobalEnumerations.StatDataTypes.DynamicString 
                        || statItem.DataType == GlobalEnumerations.StatDataTypes.DynamicStringMax)
                    {
                        // Dynamic statistics are saved from DisplayValue and marked "S". All other
                        // types are saved from CurrentValue and marked "D". A reader has to use
                        // the datatype element to know which of the two values it is getting.
                        DataTypeElement.InnerText = "S";
                        ValueElement.InnerText = statItem.DisplayValue.ToString();
                    }
                    else
                    {
                        DataTypeElement.InnerText = "D";
                        ValueElement.InnerText = statItem.CurrentValue.ToString();
                    }

                    AttributeElement.AppendChild(IDElement);
                    AttributeElement.AppendChild(DataTypeElement);
                    AttributeElement.AppendChild(ValueElement);

                    // The slowest decode image is written only for ValidImage or Oversized states
                    // with a non-null image. It is added after id, datatype and value, so when
                    // present it is always the fourth child of the attribute element.
                    if (statItem.ImageState == GlobalEnumerations.StatSlowestDecodeImageStates.ValidImage
                        || statItem.ImageState == GlobalEnumerations.StatSlowestDecodeImageStates.Oversized)
                    {
                        if (statItem.SlowestImage != null)
                        {
                            //The original implementation for image conversion to string was using ToString() which converts
                            //the image to base-64 (with padding based on Length). This was not stand and could be corrupt, 
                            //so it was changed to the following
                            byte[] img;

                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            // Encoded as a single JPEG frame at quality 100, then stored as
                            // base-64 text in the element.
                            encoder.QualityLevel = 100;

                            using (MemoryStream stream = new MemoryStream())
                            {
                                encoder.Frames.Add(BitmapFrame.Create(statItem.SlowestImage));
                                encoder.Save(stream);
                                img = stream.ToArray();
                                stream.Close();
                            }

                            // If the encoder produced no bytes, no image element is written for
                            // this attribute.
                            if (img.Any())
                            {
                                string imageInfo = Convert.ToBase64String(img);
                                if (!string.IsNullOrEmpty(imageInfo))
                                {
                                    XmlElement ImgElement = ScannerStatXML.CreateElement("slowest-decode-image");
                                    ImgElement.InnerText = imageInfo;
                                    AttributeElement.AppendChild(ImgElement);
                                }
                            }
                        }
                    }

                    AttributeListElement.AppendChild(AttributeElement);
                }

                //Estimated File size +20% = Estimated size in KB+20%, this will be used to verify disk space
                returnStatus = GetFileStatus(Filename, true, ScannerStatXML.OuterXml.Length * 1.2);
                // The size passed is the XML character count plus 20%. For example, 50,000
                // characters of OuterXml gives 60,000.
                if (returnStatus != GlobalEnumerations.IOReturnCodes.Success)
                {
                    return returnStatus;
                }

                //Write the file
                XmlTextWriter xmlwritter = null;
                try
                {
                    // An existing file at this path is deleted before the new one is opened. If
                    // the write then fails, nothing is left at that path.
                    if (File.Exists(Filename))
                    {
                        File.Delete(Filename);
                    }

                    xmlwritter = new XmlTextWriter(Filename, Encoding.UTF8);

                    //Give a little bit formatting to the file if possible
                    xmlwritter.Formatting = Formatting.Indented;
                    ScannerStatXML.Save(xmlwritter);
                    xmlwritter.Flush();
                    xmlwritter.Close();
                    // Cleared so the catch block does not try to close a writer that has already
                    // been closed.
                    xmlwritter = null;
                }
                catch (Exception exp)
                {
                    // The writer is closed here so that our own handle cannot block the
                    // File.Delete in the not-enough-space branch below.
                    try { if (xmlwritter != null) xmlwritter.Close(); }
                    catch (Exception) {/* closing releases the file even when it fails */ }
                    if (exp is UnauthorizedAccessException)
                    {
                        return GlobalEnumerations.IOReturnCodes.AccessDenied;
                    }
                    if (exp is DirectoryNotFoundException || exp is NotSupportedException || exp is PathTooLongException)
                    {
                        return GlobalEnumerations.IOReturnCodes.InvalidPath;
                    }
                    if (exp is IOException)
                    {
                        // The exception message is lowercased before the search, so these resource
                        // strings only match if they are lowercase too.
                        if (exp.Message.ToLower().Contains(NGApplicationManagerRes.UsedByAnotherProcess_Message))
                        {
                            return GlobalEnumerations.IOReturnCodes.InUse;
                        }
                        if (exp.Message.ToLower().Contains(NGApplicationManagerRes.NotEnoughSpace))
                        {
                            if (File.Exists(Filename))
                            {
                                try { File.Delete(Filename); }
                                catch (Exception) {/* Do nothing in this case */ }
                            }
                            return GlobalEnumerations.IOReturnCodes.FileToBigForDisk;
                        }
                    }
                    // Any other failure while writing, including IOExceptions whose message
                    // matches neither resource string, is reported as InvalidPath.
                    return GlobalEnumerations.IOReturnCodes.InvalidPath;
                }

                //Add a selfhash to the file
                if(!Validator.AddSelfHash(Filename))
                {
                    // By this point the file has already been written. A failed hash still returns
                    // FileError, and Scanner.Filename is left unchanged.
                    return GlobalEnumerations.IOReturnCodes.FileError;
                }

                //Use the returned string so we can later use the Filename info in the case to activate
                //The scanner.
                Scanner.Filename = Filename;

                // Errors while updating the recent file list are ignored, and the save still
                // reports Success.
                try
                {
                    // The file's last access time is recorded with the entry, so it is read after
                    // the hash step has touched the file.
                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.STAT, Scanner.ConfigName, "000", Filename, Scanner.Plugin.Family, File.GetLastAccessTime(Filename)));
                }
                catch (Exception) { }

                return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (Exception)
            {
                // Any exception not handled above, such as a null Statistics or a failure while
                // building the XML, ends up here as FileError.
                return GlobalEnumerations.IOReturnCodes.FileError;
            }
        }

        #endregion Scanner Statistics

        #endregion Scanner Tools
        #endregion ITerminalCommands Members

        #region Private Classes

        /// <summary>
        /// Hold composite data for a scanner object, this incorporates the delay time,
        /// The state of the scanner object sent from the USB reader.
        /// </summary>
        private class RSMCompositeScanner
        {
            /// <summary>
            /// Effectively the Key into a dictionary.
            /// </summary>
            public RSMScanner Scanner { get; set; }

            /// <summary>
            /// Determines the state of the actual scanner object.
            /// </summary>
            public GlobalEnumerations.RSMScannerStates State { get; set; }

            /// <summary>
            /// Time used to determine the combining/segregation of barcode data.
            /// </summary>
            public int Delay { get; set; }
            
            /// <summary>
            /// Simple, default constructor.
            /// </summary>
            public RSMCompositeScanner()
            {
            }
        }

        /// <summary>
        /// Class to keep track of the states used during the process of downlogading parameter config files from the web server
        /// and applying parameters to the scanner. A single instance of this class stores and tracks the status for all the scanners
        /// that are part of a unit (1 - 8 scanners).
        /// </summary>
        class AppUpdateStateMachine
        {
            /// <summary>
            /// Default constructor
            /// </summary>
            public AppUpdateStateMachine()
            {
            }

            /// <summary>
            /// Set to true when the web query operation is cancelled by the user.
            /// </summary> 
            public bool WebQueryCancelled { get; set; }

            /// <summary>
            /// Set to true when the web download operation is cancelled by the user.
            /// </summary> 
            public bool WebDownloadCancelled { get; set; }

            /// <summary>
            /// Set to true when the application download and install operation is cancelled by the user.
            /// </summary>
            public bool InstallationCancelled { get; set; }

            /// <summary>
            /// Set to true when the web query operation encounters a problem that prevents it from performing or continuing the operation.
            /// </summary>
            public bool WebQueryError { get; set; }

            /// <summary>
            /// Set to true when the web download operation encounters a problem that prevents 
            /// it from successfully downloading a parameter configuration file from the web server.
            /// </summary>
            public bool WebDownloadError { get; set; }

            /// <summary>
            /// Set to true when the download and install operation encounters a problem that prevents it from continuing the operation.
            /// </summary>
            public bool InstallationError { get; set; }

            /// <summary>
            /// Gets (or sets) the state of the are any error flags set
            /// </summary>
            /// <remarks>Setting this value affects the flags for WebQueryError,
            /// WebDownloadError and InstallationError.  Ex:  If this is set to 
            /// true all three flags are set.  Conversely being false will clear all three.
            /// </remarks>
            public bool ErrorState
            {
                // True when any phase has an error. Setting it writes the same value to all three
                // flags, so setting false clears every phase's error at once.
                get { return WebQueryError || WebDownloadError || InstallationError; }
                set
                {
                    WebQueryError = value;
                    WebDownloadError = value;
                    InstallationError = value;
                }
            }

            /// <summary>
            /// Gets (or sets) the state of the are any cancelled flags set
            /// </summary>
            /// <remarks>Setting this value affects the flags for WebQueryCancelled,
            /// WebDownloadCancelled and InstallationCancelled.  Ex:  If this is set to 
            /// true all three flags are set.  Conversely being false will clear all three.</remarks>
            public bool CancelState
            {
                // True when any phase is cancelled. Setting it writes the same value to all three
                // cancel flags.
                get { return WebQueryCancelled || WebDownloadCancelled || InstallationCancelled; }
                set
                {
                    WebQueryCancelled = value;
                    WebDownloadCancelled = value;
                    InstallationCancelled = value;
                }
            }

            /// <summary>
            /// Resets the web query weather it was cancelled or had an error.
            /// </summary>
            public void ResetWebQueryState()
            {
                // Clears only the web query phase. The download and installation flags are left as
                // they are.
                WebQueryError = false;
                WebQueryCancelled = false;
            }

            /// <summary>
            /// Resets the web download weather it was cancelled or had an error.
            /// </summary>
            public void ResetWebDownloadState()
            {
                WebDownloadError = false;
                WebDownloadCancelled = false;
            }

            /// <summary>
            /// Resets the installation weather it was cancelled or had an error.
            /// </summary>
            public void ResetInstallationState()
            {
                InstallationError = false;
                InstallationCancelled = false;
            }

            /// <summary>
            /// Resets all webQuery, webDownload and Installation states.
            /// </summary>
            public void ResetAllStates()
            {
                // Each call clears both the error and the cancel flag of one phase. Together they
                // leave ErrorState and CancelState false.
                ResetWebQueryState();
                ResetWebDownloadState();
                ResetInstallationState();
            }
        }

        #endregion Private Classes
       
        #region Private Enumerations

        /// <summary>
        /// Represents categories for available parameter-related items that can be downloaded from the UserCenter. 
        /// </summary>
        /// <seealso cref="DefaultConfigurationItem"/>
        /// <seealso cref="NGUtilityClasses.UserCenterConstants.NGCategory"/>
        enum Categories
        {
            /// <summary>
            /// Symboliogy default configurations
            /// </summary>
            SYMBOLOGIES = 0,
            /// <summary>
            /// Imaging default configurations
            /// </summary>
            IMAGING = 1,
            /// <summary>
            /// Beep default configurations
            /// </summary>
            GENERAL = 2
        }

        
        /// <summary>
        /// Represents query-relevant fields for each of the available parameter-related items that can be downloaded from the UserCenter. 
        /// </summary>
        enum PlugInQueryField
        {
            /// <summary>
            /// The PlugIn's family as a string
            /// </summary>
            FAMILY = 0,
            /// <summary>
            /// The PlugIn's model as a string
            /// </summary>
            MODEL = 1,
            /// <summary>
            /// The PlugIn's firmware as a string
            /// </summary>
            FIRMWARE = 2
        }
        
        #endregion Private Enumerations
    }
}
