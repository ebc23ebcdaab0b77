using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NGSolutionGlobals;

namespace NGPluginManager
{
    public class PluginManager
    {
        private static PluginManager _pluginManager;

        private string _pluginFolder;
        private string _pluginTempFolder;
        private string _logPath;
        private List<string> _discontinuedPlugins;

        private PluginManager(string pluginFolder, string pluginTempFolder, string logPath, List<string> discontinuedPlugins)
        {
            _pluginFolder = pluginFolder;
            _pluginTempFolder = pluginTempFolder;
            _logPath = logPath;
            _discontinuedPlugins = discontinuedPlugins ?? new List<string>();
        }

        public static PluginManager GetPluginManager()
        {
            return _pluginManager;
        }

        public static PluginManager GetPluginManager(string pluginFolder, string pluginTempFolder, string logPath, bool isAppFirstRun, List<string> discontinuedPlugins)
        {
            if (_pluginManager == null)
            {
                _pluginManager = new PluginManager(pluginFolder, pluginTempFolder, logPath, discontinuedPlugins);
            }
            return _pluginManager;
        }

        public event EventHandler FileCorruptionErrorOccured;

        public void FillCapabilities(ScannerPlugInVersion pluginVersion)
        {
            throw new NotImplementedException();
        }

        public List<ScannerFamily> GetLocalPluginList()
        {
            throw new NotImplementedException();
        }

        public List<ScannerPlugIn> GetLocalPluginListByFirmware(string firmware)
        {
            throw new NotImplementedException();
        }

        public List<ScannerPlugIn> GetLocalPluginListByModel(string model)
        {
            throw new NotImplementedException();
        }

        public List<ScannerPlugIn> GetLocalPluginListByModelFirmware(string model, string firmware)
        {
            throw new NotImplementedException();
        }

        public List<ScannerPlugIn> GetLocalPluginListByModels(string model, string secondaryModel)
        {
            throw new NotImplementedException();
        }

        public List<ScannerFamily> GetRecentlyUsedScannerFamilies()
        {
            throw new NotImplementedException();
        }

        public Scanner GetScanner(ScannerPlugInVersion pluginVersion)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.IOReturnCodes ImportPlugin(string fileName, ref string pluginName, List<Version> compatiblePluginVersions)
        {
            throw new NotImplementedException();
        }

        public bool IsFirmwareValid(FileInfo fileInfo, string hashFromMetadata)
        {
            throw new NotImplementedException();
        }

        public MetadataInformation ReadMetadataDatInfo(string pluginPath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads a tree of group and parameter elements (the parameter XML of the preferences and of the plug-ins).
        /// </summary>
        public List<ParameterItem> ReadParameters(XmlNodeList parameterNodes)
        {
            List<ParameterItem> items = new List<ParameterItem>();
            foreach (XmlNode node in parameterNodes)
            {
                if (node.Name == "group")
                {
                    ParameterGroup group = new ParameterGroup();
                    group.Name = attribute(node, "name");
                    group.Title = attribute(node, "title");
                    group.UIType = attribute(node, "ui-type");
                    group.ShowTitle = attribute(node, "show-title") != "false";
                    group.Items = ReadParameters(node.ChildNodes);
                    items.Add(new ParameterItem() { Item = group, ItemType = GlobalEnumerations.NGItemTypes.Group });
                }
                else if (node.Name == "parameter")
                {
                    items.Add(new ParameterItem() { Item = readParameter(node), ItemType = GlobalEnumerations.NGItemTypes.Parameter });
                }
            }
            return items;
        }

        private Parameter readParameter(XmlNode node)
        {
            Parameter parameter = new Parameter();
            parameter.ID = attribute(node, "id");
            parameter.Title = attribute(node, "title");
            parameter.Name = attribute(node, "name") ?? parameter.Title;
            parameter.DataType = attribute(node, "data-type");
            parameter.ValueType = attribute(node, "value-type");
            parameter.UIType = attribute(node, "ui-type");
            parameter.Permission = attribute(node, "permission");
            parameter.IsRealParameter = attribute(node, "real") != "false";
            int number;
            if (int.TryParse(attribute(node, "min"), out number))
                parameter.SpinnerMin = number;
            if (int.TryParse(attribute(node, "max"), out number))
                parameter.SpinnerMax = number;
            if (int.TryParse(attribute(node, "step"), out number))
                parameter.SpinnerStep = number;
            foreach (XmlNode valueNode in node.SelectNodes("value"))
            {
                ParameterValue value = new ParameterValue(valueNode.InnerText, attribute(valueNode, "caption") ?? valueNode.InnerText);
                parameter.ParaValues[value.Value] = value;
            }
            string defaultValue = attribute(node, "default") ?? "";
            parameter.DefaultValue = parameter.ParaValues.ContainsKey(defaultValue) ? parameter.ParaValues[defaultValue] : new ParameterValue(defaultValue, defaultValue);
            parameter.SetCurrentValue(defaultValue);
            return parameter;
        }

        private static string attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        public void RefreshLocalPluginList()
        {
            throw new NotImplementedException();
        }

        public void UpdateRecentlyUsedScannerFamilyList(string scannerFamily)
        {
            throw new NotImplementedException();
        }
    }
}
