/*
 * Loads the vendor XML once on first access and caches it. It serves text and image entries by key
 * and reads the root oem flag. Images come from files named in the XML, resolved inside the same
 * Vendor folder.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml;
using NGSolutionGlobals;

namespace NGVendor
{
    /// <summary>
    /// The vendor's texts and art, read from Vendor\Vendor.xml in the resource folder.
    /// </summary>
    public static class VendorInfo
    {
        private static XmlDocument _vendorData;

        /// <summary>
        /// If Load throws, the cache stays null, so the next access tries the load again.
        /// </summary>
        private static XmlDocument vendorData
        {
            get
            {
                if (_vendorData == null)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(Paths.ResourceFilePath + @"\Vendor\Vendor.xml");
                    _vendorData = document;
                }
                return _vendorData;
            }
        }

        public static BitmapSource GetImage(string key)
        {
            XmlNode image = vendorData.SelectSingleNode("/vendor/image[@key='" + key + "']");
            // No image element with this key gives null; if several share the key, the first one
            // is used.
            if (image == null)
            {
                return null;
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not held open afterwards;
            // Freeze lets other threads use the bitmap.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(Path.GetFullPath(Paths.ResourceFilePath + @"\Vendor\" + image.InnerText));
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        public static string GetText(string key)
        {
            XmlNode text = vendorData.SelectSingleNode("/vendor/text[@key='" + key + "']");
            // A missing key gives an empty string, never null.
            return text == null ? "" : text.InnerText;
        }

        public static bool IsOEM
        {
            // Only the exact value "true" counts; a missing attribute reads as an empty string, so
            // it gives false.
            get { return vendorData.DocumentElement.GetAttribute("oem") == "true"; }
        }
    }
}
