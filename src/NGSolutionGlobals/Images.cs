/*
 * Builds a dictionary once, on first use, that maps each file in the Images folder under
 * Paths.ResourceFilePath to that file's text, and looks entries up by type and name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The image store: the files of Images in the resource folder, by type (their extension) and key (their name).
    /// </summary>
    public static class Images
    {
        private static Dictionary<string, string> _images;

        public static string GetImage(GlobalEnumerations.NGImageType imageType, string key)
        {
            if (_images == null)
            {
                RefreshImageDictionary();
            }
            string image;
            // A file logo.png is stored under PNG\logo, so a lookup matches only when the
            // imageType's name is written in capitals, and the name part must match its case
            // exactly.
            return _images.TryGetValue(imageType + "\\" + key, out image) ? image : null;
        }

        public static void RefreshImageDictionary()
        {
            Dictionary<string, string> images = new Dictionary<string, string>();
            // A missing folder leaves the dictionary empty rather than null, so lookups return
            // null without reading the folder again.
            string folder = Paths.ResourceFilePath + "\\Images";
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    images[Path.GetExtension(file).TrimStart('.').ToUpper() + "\\" + Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
                }
            }
            // The new dictionary replaces the old one whole, only after every file has been read.
            _images = images;
        }
    }
}
