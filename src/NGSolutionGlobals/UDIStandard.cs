using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class UDIStandard
    {
        public UDIStandard(bool isDefault, bool isEnabled, string name, string displayName, string attributeID, List<UDIParsingField> dataSet, List<UDIParsingField> defaultDataSet)
        {
        }

        public string AttributeID { get; set; }

        public List<UDIParsingField> DataSet { get; set; }

        public List<UDIParsingField> DefaultFields { get; set; }

        public string DisplayName { get; set; }

        public bool IsEnabled { get; set; }

        public string Name { get; set; }
    }
}
