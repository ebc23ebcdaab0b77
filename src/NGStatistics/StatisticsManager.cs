using System;
using System.Xml;
using System.Collections.Generic;
using NGScannerCommunication;
using NGSolutionGlobals;

namespace NGStatistics
{
    public class StatisticsManager
    {
        private static StatisticsManager _manager;
        private XmlDocument _dataDefinition = new XmlDocument();
        private RSMControl _rsmControl;
        private bool _showUninstrumentedStatistics;

        private StatisticsManager(string statDataDefinitionFile, RSMControl rsmControl, bool showUninstrumentedStatistics)
        {
            _dataDefinition.Load(statDataDefinitionFile);
            _rsmControl = rsmControl;
            _showUninstrumentedStatistics = showUninstrumentedStatistics;
        }

        public static StatisticsManager GetManager()
        {
            return _manager;
        }

        public static StatisticsManager GetManager(string statDataDefinitionFile, RSMControl rsmControl, bool showUninstrumentedStatistics)
        {
            if (_manager == null)
            {
                _manager = new StatisticsManager(statDataDefinitionFile, rsmControl, showUninstrumentedStatistics);
            }
            return _manager;
        }

        public void CleanImages()
        {
            throw new NotImplementedException();
        }

        public List<StatDefinitionItem> GetStatisticsDefinition(string groupID)
        {
            throw new NotImplementedException();
        }

        public RSMStatus RefreshScannerStatistics(ref StatScanner scanner)
        {
            throw new NotImplementedException();
        }

        public bool ResetAllStatistics(ref StatScanner scanner)
        {
            throw new NotImplementedException();
        }

        public bool ResetStatistics(ref StatScanner scanner, string groupID)
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, List<StatDefinitionItem>> GetAllDefinitions(Dictionary<string, StatGroup> groupList)
        {
            throw new NotImplementedException();
        }

        public void GetSlowestDecodeImage(ref StatScanner statScanner, string statID)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.ScannerObjectStates GetStatisticDataFromConnectedScanner(ref StatScanner scanner)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.ScannerObjectStates GetStatisticDataFromFile(ref StatScanner scanner)
        {
            throw new NotImplementedException();
        }

        public bool IsMetricsSupported(StatScanner scanner)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.ScannerObjectStates UpdateStats(StatScanner scanner, bool flag)
        {
            throw new NotImplementedException();
        }
    }
}
