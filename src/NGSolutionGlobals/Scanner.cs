/*
 * Models one scanner as the configuration tools see it: its plug-in, capabilities and
 * configuration file, the parameter tree, and flat lookups of parameters by key and of raw groups
 * by name. Optional parsing categories (ADF, DL, MDF, UDI) are attached through setter methods.
 * The MDF and UDI setters also set the matching support flag from whether a category was given.
 * The cable dictionaries start with an empty string in every slot, so each slot key exists from
 * the start. SearchScannerParaGroup walks the tree of parameter items to find a group by name.
 */
using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class Scanner
    {
        public Scanner()
        {
        }

        /// <summary>
        /// A scanner known only by family, model and firmware (its plug-in is not available).
        /// </summary>
        public Scanner(string family, string model, string firmware)
        {
            Family = family;
            Model = model;
            // The collection initializer adds the model to the list the property already created,
            // so it becomes the only model. Name and Revision stay null, so the stub's FullNameEx
            // comes out as the family followed by two hyphens.
            Plugin = new ScannerPlugInVersion() { Family = family, Firmware = firmware, Models = { model } };
        }

        public ADFParaCat ADFParameterCat { get; set; }

        /// <summary>
        /// Replaces any earlier ADF category; unlike the MDF and UDI setters, it sets no support
        /// flag.
        /// </summary>
        public void AddADFRules(ADFParaCat adfParaCat)
        {
            ADFParameterCat = adfParaCat;
        }

        public void AddDLParsingRules(DLParsingParaCat dlParsingParaCat)
        {
            DLParsingParameterCat = dlParsingParaCat;
        }

        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities { get; set; } = new Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability>();

        public DateTime ConfigFileModifiedDate { get; set; }

        public string ConfigFileName { get; set; }

        public string ConfigFileVersion { get; set; }

        public string ConfigName { get; set; }

        public List<ParameterItem> ConfigOptions { get; set; } = new List<ParameterItem>();

        public Dictionary<string, Parameter> ConfigOptionsDictionary { get; set; } = new Dictionary<string, Parameter>();

        /// <summary>
        /// The cables (host groups) a configuration sets, in slots 1 to 3; "" is a free slot.
        /// </summary>
        public Dictionary<int, string> ConfiguredCables { get; set; } = new Dictionary<int, string>() { { 1, "" }, { 2, "" }, { 3, "" } };

        public DLParsingParaCat DLParsingParameterCat { get; set; }

        public DecodeImageConfig DecodeImageConfiguration { get; set; }

        /// <summary>
        /// The default cables of the plug-in's synapse buffer, by position; "" where none.
        /// </summary>
        public Dictionary<int, string> DefaultCables { get; set; } = new Dictionary<int, string>() { { 0, "" }, { 1, "" }, { 2, "" } };

        public string Family { get; set; }

        public bool IsBluetoothScanner { get; set; }

        public bool IsCableSettingChanged { get; set; }

        public bool IsCofigRetrivedFromScanner { get; set; }

        public bool IsMDFSupported { get; set; }

        public bool IsUDISupported { get; set; }

        public MDFParaCat MDFParameterCat { get; set; }

        public string Model { get; set; }

        public string Notes { get; set; }

        public ScannerPlugInVersion Plugin { get; set; }

        public GlobalEnumerations.PluginStates PluginState { get; set; }

        public string RSMBatchSize { get; set; }

        public Dictionary<string, Parameter> RawParameterDictionary { get; set; } = new Dictionary<string, Parameter>();

        public Dictionary<string, RawParameterGroup> RawParameterGroups { get; set; } = new Dictionary<string, RawParameterGroup>();

        public string RebootDefaultCable { get; set; }

        public List<ParameterItem> ScannerParameters { get; set; } = new List<ParameterItem>();

        /// <summary>
        /// Finds the group of that name in the tree, searching depth first.
        /// </summary>
        public ParameterGroup SearchScannerParaGroup(List<ParameterItem> items, string groupName)
        {
            // The search runs in pre-order: a group is checked before its children, and its
            // children before later siblings. When names repeat, the first match in that order
            // wins; a null list throws.
            foreach (ParameterItem item in items)
            {
                ParameterGroup group = item.Item as ParameterGroup;
                // Items whose object is not a group, including null objects, are skipped.
                if (group == null)
                    continue;
                if (group.Name == groupName)
                    return group;
                // Recurses through the overload that takes a group, which searches that group's
                // Items.
                ParameterGroup found = SearchScannerParaGroup(group, groupName);
                if (found != null)
                    return found;
            }
            // Null when no group anywhere below the given items has the name.
            return null;
        }

        public ParameterGroup SearchScannerParaGroup(ParameterGroup group, string groupName)
        {
            // The group's own name is never compared; only its descendants are searched.
            return SearchScannerParaGroup(group.Items, groupName);
        }

        public void SetMDFParaCat(MDFParaCat mdfParaCat)
        {
            MDFParameterCat = mdfParaCat;
            // The flag follows the argument, so passing null clears both the category and MDF
            // support.
            IsMDFSupported = mdfParaCat != null;
        }

        public void SetUDIParaCat(UDIParsingParaCat udiParaCat)
        {
            UdiParameterCat = udiParaCat;
            // As with MDF, null clears both the category and UDI support.
            IsUDISupported = udiParaCat != null;
        }

        public GlobalEnumerations.ScannerObjectStates State { get; set; }

        public List<ProgrammingBarcodeType> SupportedProgrammingBarcodeTypes { get; set; } = new List<ProgrammingBarcodeType>();

        public string TriggerParameterVersion { get; set; }

        public UDIParsingParaCat UdiParameterCat { get; set; }
    }
}
