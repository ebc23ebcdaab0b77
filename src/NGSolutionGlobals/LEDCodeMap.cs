using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public static class LEDCodeMap
    {
        public static Dictionary<string, int> GreenLEDBlinkFast;

        public static Dictionary<string, int> GreenLEDBlinkOff;

        public static Dictionary<string, int> GreenLEDBlinkVeryFast;

        public static Dictionary<string, int> GreenLEDOff;

        public static Dictionary<string, int> GreenLEDOn;

        public static Dictionary<string, int> HighMedLowHighMedLowBeeps;

        public static Dictionary<string, int> RedLEDBlinkOff;

        public static Dictionary<string, int> RedLEDBlinkSlow;

        public static Dictionary<string, int> RedLEDBlinkVeryFast;

        public static Dictionary<string, int> RedLEDOff;

        public static Dictionary<string, int> RedLEDOn;

        public static Dictionary<string, int> ShortLowHighHighBeepWithGreenLED;
    }
}
