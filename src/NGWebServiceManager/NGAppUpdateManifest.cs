/*
 * Reads and writes the XML manifest of an application update. LoadManifest turns each file element
 * into an ApplicationUpdate whose target is resolved under Paths.App, and SaveManifest writes
 * Version and FileUpdates back under the same element and attribute names. Loading and then saving
 * writes the resolved absolute targets, not the relative ones that were read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NGSolutionGlobals;

namespace NGWebServiceManager
{
    /// <summary>
    /// The application-update manifest: the version it brings and its files, each with source, target
    /// (relative to the application folder, or absolute), size and MD5.
    /// <code>
    /// &lt;manifest version="2.1.4.0"&gt;
    ///   &lt;file source="files/Readme.txt" target="Readme.txt" size="12" md5="..." /&gt;
    /// &lt;/manifest&gt;
    /// </code>
    /// </summary>
    public class NGAppUpdateManifest
    {
        public string Version { get; set; }

        public List<ApplicationUpdate> FileUpdates { get; set; } = new List<ApplicationUpdate>();

        public bool LoadManifest(string manifestFile)
        {
            // The list is replaced before parsing, so a failed load leaves it empty, while Version
            // keeps its earlier value unless the version attribute was already read.
            FileUpdates = new List<ApplicationUpdate>();
            try
            {
                XElement manifest = XElement.Load(manifestFile);
                // Any of these makes the method return false: a missing version attribute, a
                // missing target, or a size that is absent or not a number. Source and md5 may be
                // absent; they then become null.
                Version = manifest.Attribute("version").Value;
                FileUpdates.AddRange(manifest.Elements("file").Select(file => new ApplicationUpdate
                {
                    AbsoluteSourcePath = (string)file.Attribute("source"),
                    AbsoluteTargetPath = Path.Combine(Paths.App, (string)file.Attribute("target")),
                    SizeInBytes = (long)file.Attribute("size"),
                    CheckSum = (string)file.Attribute("md5")
                }));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveManifest(string manifestFile)
        {
            // A null source or md5 adds no attribute, because XElement ignores null content. A
            // null Version or target throws here, and nothing catches it.
            new XElement("manifest", new XAttribute("version", Version),
                FileUpdates.Select(update => new XElement("file",
                    update.AbsoluteSourcePath == null ? null : new XAttribute("source", update.AbsoluteSourcePath),
                    new XAttribute("target", update.AbsoluteTargetPath),
                    new XAttribute("size", update.SizeInBytes),
                    update.CheckSum == null ? null : new XAttribute("md5", update.CheckSum)))).Save(manifestFile);
            return true;
        }
    }
}
