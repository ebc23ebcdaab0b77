using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class UDIStandard
    {
        /// <summary>A default standard (isDefault) is one whose data set holds no field of its own.</summary>
        public UDIStandard(bool isEnabled, bool isDefault, string name, string displayName, string attributeID, List<UDIParsingField> dataSet, List<UDIParsingField> defaultDataSet)
        {
            IsEnabled = isEnabled;
            Name = name;
            DisplayName = displayName;
            AttributeID = attributeID;
            DefaultFields = defaultDataSet;
            DataSet = dataSet;
        }

        /// <summary>The parameter that enables the standard on the scanner.</summary>
        public string AttributeID { get; set; }

        public List<UDIParsingField> DataSet { get; set; }

        public List<UDIParsingField> DefaultFields { get; set; }

        public string DisplayName { get; set; }

        public bool IsEnabled { get; set; }

        public string Name { get; set; }
    }
}
