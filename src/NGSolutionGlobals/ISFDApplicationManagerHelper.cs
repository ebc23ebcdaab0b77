/*
 * Contract for reading a plug-in's metadata and checking a firmware file against a hash.
 */
using System;
using System.IO;

namespace NGSolutionGlobals
{
    public interface ISFDApplicationManagerHelper
    {
        MetadataInformation ReadMetadataDatInfo(string pluginPath);

        bool IsFirmwareFileValid(FileInfo fileinfo, string hashFromMetadata);
    }
}
