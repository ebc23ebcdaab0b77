using System;
using System.Xml;
using NGSolutionGlobals;

namespace NGSMSPackage
{
    public class SMSPackageManager
    {
        private static SMSPackageManager _manager;
        private XmlDocument _dataDefinition = new XmlDocument();

        private SMSPackageManager(string smsDataDefinitionFile)
        {
            _dataDefinition.Load(smsDataDefinitionFile);
        }

        public static SMSPackageManager GetManager(string smsDataDefinitionFile)
        {
            if (_manager == null)
            {
                _manager = new SMSPackageManager(smsDataDefinitionFile);
            }
            return _manager;
        }

        public SMSPackage GetSMSPackage()
        {
            return new SMSPackage();
        }

        public SMSPackage GetSMSPackage(string filePath)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.IOReturnCodes SaveSMSPackage(SMSPackage package)
        {
            throw new NotImplementedException();
        }
    }
}
