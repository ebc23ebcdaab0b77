using System;

namespace NGSolutionGlobals
{
    public static class Images
    {
        public static string GetImage(GlobalEnumerations.NGImageType imageType, string key)
        {
            throw new NotImplementedException();
        }

        public static void RefreshImageDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
