/*
 * Bluetooth role constants: HOST is 2 and CHILD is 1.
 */
using System;

namespace NGSolutionGlobals
{
    public static class BluetoothState
    {
        public const int HOST = 2;

        public const int CHILD = 1;
    }
}
