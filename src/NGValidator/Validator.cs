using System;

namespace NGValidator
{
    public static class Validator
    {
        public static bool AddSelfHash(string filePath)
        {
            throw new NotImplementedException();
        }

        public static bool CheckValidity(string filePath)
        {
            throw new NotImplementedException();
        }
    }
}
