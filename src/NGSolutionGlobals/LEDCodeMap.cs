/*
 * Holds twelve maps, one per beeper or LED action, each from a model string to an int code. Every
 * map has an LS4278 entry and nine also have LS3578; a lookup needs the exact key, because the
 * dictionaries use the default case-sensitive comparer. The fields are public, static and not
 * readonly, so a change made anywhere is seen by every reader.
 */
using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>Per beeper/LED action: the code of each model (prefix) that has one of its own.</summary>
    public static class LEDCodeMap
    {
        public static Dictionary<string, int> GreenLEDBlinkFast = new Dictionary<string, int> { { "LS4278", 441 }, { "LS3578", 92 } };

        public static Dictionary<string, int> GreenLEDBlinkOff = new Dictionary<string, int> { { "LS4278", 444 }, { "LS3578", 96 } };

        public static Dictionary<string, int> GreenLEDBlinkVeryFast = new Dictionary<string, int> { { "LS4278", 440 }, { "LS3578", 91 } };

        /// <summary>
        /// GreenLEDOff, RedLEDBlinkOff and RedLEDBlinkSlow have only LS4278, so an LS3578 lookup in
        /// them finds nothing.
        /// </summary>
        public static Dictionary<string, int> GreenLEDOff = new Dictionary<string, int> { { "LS4278", 271 } };

        public static Dictionary<string, int> GreenLEDOn = new Dictionary<string, int> { { "LS4278", 270 }, { "LS3578", 47 } };

        public static Dictionary<string, int> HighMedLowHighMedLowBeeps = new Dictionary<string, int> { { "LS4278", 411 }, { "LS3578", 77 } };

        public static Dictionary<string, int> RedLEDBlinkOff = new Dictionary<string, int> { { "LS4278", 544 } };

        public static Dictionary<string, int> RedLEDBlinkSlow = new Dictionary<string, int> { { "LS4278", 543 } };

        public static Dictionary<string, int> RedLEDBlinkVeryFast = new Dictionary<string, int> { { "LS4278", 540 }, { "LS3578", 85 } };

        public static Dictionary<string, int> RedLEDOff = new Dictionary<string, int> { { "LS4278", 281 }, { "LS3578", 48 } };

        public static Dictionary<string, int> RedLEDOn = new Dictionary<string, int> { { "LS4278", 280 }, { "LS3578", 91 } };

        public static Dictionary<string, int> ShortLowHighHighBeepWithGreenLED = new Dictionary<string, int> { { "LS4278", 310 }, { "LS3578", 42 } };
    }
}
