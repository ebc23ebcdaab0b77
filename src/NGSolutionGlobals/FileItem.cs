/*
 * Describes a file: its type, name, version, full path, model and modification time. All six are
 * taken from the constructor and remain settable afterwards.
 */
using System;

namespace NGSolutionGlobals
{
    public class FileItem
    {
        public FileItem(GlobalEnumerations.FileTypes fileType, string name, string version, string filenameWithPath, string model, DateTime modifiedDate)
        {
            // The fileType argument is stored as FileTypeCode.
            FileTypeCode = fileType;
            Name = name;
            Version = version;
            FilenameWithPath = filenameWithPath;
            Model = model;
            ModifiedDate = modifiedDate;
        }

        public GlobalEnumerations.FileTypes FileTypeCode { get; set; }

        public string FilenameWithPath { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// Kept exactly as passed in; no time zone conversion happens here.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
