using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGSFDManager
{
    public class SFDManager
    {
        private static SFDManager _manager;
        private SMSPackage _smsPackage;
        private ISFDApplicationManagerHelper _applicationManagerHelper;

        private SFDManager(SMSPackage smsPackage, ISFDApplicationManagerHelper applicationManagerHelper)
        {
            _smsPackage = smsPackage;
            _applicationManagerHelper = applicationManagerHelper;
        }

        public static SFDManager GetManager(SMSPackage smsPackage, ISFDApplicationManagerHelper applicationManagerHelper)
        {
            if (_manager == null)
            {
                _manager = new SFDManager(smsPackage, applicationManagerHelper);
            }
            return _manager;
        }

        public SMSPackage GetSDFPackage(string filePath)
        {
            throw new NotImplementedException();
        }

        public static GlobalEnumerations.IOReturnCodes IsSDFFolderExist(SMSPackage package, string folderPath)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.IOReturnCodes SaveSFDPackage(SMSPackage package, string folderName, Dictionary<int, string> savedScannerList)
        {
            throw new NotImplementedException();
        }

        public GlobalEnumerations.IOReturnCodes SaveSFDPackageToFile(SMSPackage package, string fileName, Dictionary<int, string> savedScannerList)
        {
            throw new NotImplementedException();
        }
    }
}
