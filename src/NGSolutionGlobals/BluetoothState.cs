using System;

namespace NGSolutionGlobals
{
    public static class BluetoothState
    {
        public const int HOST = 1;

        public const int CHILD = 2;
    }
}
