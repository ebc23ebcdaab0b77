using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class Scanner
    {
        public Scanner()
        {
        }

        public Scanner(string family, string model, string firmware)
        {
        }

        public ADFParaCat ADFParameterCat { get; set; }

        public void AddADFRules(ADFParaCat adfParaCat)
        {
            throw new NotImplementedException();
        }

        public void AddDLParsingRules(DLParsingParaCat dlParsingParaCat)
        {
            throw new NotImplementedException();
        }

        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities { get; set; }

        public DateTime ConfigFileModifiedDate { get; set; }

        public string ConfigFileName { get; set; }

        public string ConfigFileVersion { get; set; }

        public string ConfigName { get; set; }

        public List<ParameterItem> ConfigOptions { get; set; }

        public Dictionary<string, Parameter> ConfigOptionsDictionary { get; set; }

        public Dictionary<int, string> ConfiguredCables { get; set; }

        public DLParsingParaCat DLParsingParameterCat { get; set; }

        public DecodeImageConfig DecodeImageConfiguration { get; set; }

        public Dictionary<int, string> DefaultCables { get; set; }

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

        public Dictionary<string, Parameter> RawParameterDictionary { get; set; }

        public Dictionary<string, RawParameterGroup> RawParameterGroups { get; set; }

        public string RebootDefaultCable { get; set; }

        public List<ParameterItem> ScannerParameters { get; set; }

        public ParameterGroup SearchScannerParaGroup(List<ParameterItem> items, string groupName)
        {
            throw new NotImplementedException();
        }

        public ParameterGroup SearchScannerParaGroup(ParameterGroup group, string groupName)
        {
            throw new NotImplementedException();
        }

        public void SetMDFParaCat(MDFParaCat mdfParaCat)
        {
            throw new NotImplementedException();
        }

        public void SetUDIParaCat(UDIParsingParaCat udiParaCat)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.ScannerObjectStates State { get; set; }

        public List<ProgrammingBarcodeType> SupportedProgrammingBarcodeTypes { get; set; }

        public string TriggerParameterVersion { get; set; }

        public UDIParsingParaCat UdiParameterCat { get; set; }
    }
}
