using System;
using NGVendor;

namespace NGSolutionGlobals
{
    /// <summary>
    /// Vendor texts by key; the texts themselves are served by NGVendor.VendorInfo.
    /// </summary>
    public class VendorData
    {
        private static readonly VendorData _instance = new VendorData();

        public static VendorData Instance
        {
            get { return _instance; }
        }

        public string GetVendorText(VendorTextKey key)
        {
            return VendorInfo.GetText(key.ToString());
        }
    }
}
