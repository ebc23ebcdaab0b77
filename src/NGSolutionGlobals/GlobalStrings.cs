/*
 * Holds fifty string constants that name beeper and LED actions, and each value is spelled exactly
 * like its own name, so a caller can use the value as a key and still read it in code. The names
 * are in alphabetical order and fall into groups: beep patterns, blink speeds of one or two
 * colours, a colour switched on, off or on continuously, and one colour held on while another
 * blinks. Each value is const, so it is copied into every assembly that reads it at compile time,
 * and changing one means rebuilding those assemblies.
 */
using System;

namespace NGSolutionGlobals
{
    public static class GlobalStrings
    {
        /// <summary>
        /// The five entries from here on start with Beep; Beep_1__Green_LED_On keeps its double
        /// underscore in the value as well, so any key built from the name must keep it too.
        /// </summary>
        public const string Misc_RSM_Action_Code_Beep_1 = "Misc_RSM_Action_Code_Beep_1";

        public const string Misc_RSM_Action_Code_Beep_1_Fast_Green_LED_Blink = "Misc_RSM_Action_Code_Beep_1_Fast_Green_LED_Blink";

        public const string Misc_RSM_Action_Code_Beep_1__Green_LED_On = "Misc_RSM_Action_Code_Beep_1__Green_LED_On";

        public const string Misc_RSM_Action_Code_Beep_2 = "Misc_RSM_Action_Code_Beep_2";

        public const string Misc_RSM_Action_Code_Beep_Green_LED_On__Red_LED_Fast_Blink = "Misc_RSM_Action_Code_Beep_Green_LED_On__Red_LED_Fast_Blink";

        /// <summary>
        /// Green_And_Red_Blink comes in five speeds: Fast, Mid, Off, Slow and Very_Fast. The plain
        /// Green_Blink, Red_Blink and Yellow_Blink groups use the same five suffixes.
        /// </summary>
        public const string Misc_RSM_Action_Code_Green_And_Red_Blink_Fast = "Misc_RSM_Action_Code_Green_And_Red_Blink_Fast";

        public const string Misc_RSM_Action_Code_Green_And_Red_Blink_Mid = "Misc_RSM_Action_Code_Green_And_Red_Blink_Mid";

        public const string Misc_RSM_Action_Code_Green_And_Red_Blink_Off = "Misc_RSM_Action_Code_Green_And_Red_Blink_Off";

        public const string Misc_RSM_Action_Code_Green_And_Red_Blink_Slow = "Misc_RSM_Action_Code_Green_And_Red_Blink_Slow";

        public const string Misc_RSM_Action_Code_Green_And_Red_Blink_Very_Fast = "Misc_RSM_Action_Code_Green_And_Red_Blink_Very_Fast";

        public const string Misc_RSM_Action_Code_Green_Blink_Fast = "Misc_RSM_Action_Code_Green_Blink_Fast";

        public const string Misc_RSM_Action_Code_Green_Blink_Mid = "Misc_RSM_Action_Code_Green_Blink_Mid";

        public const string Misc_RSM_Action_Code_Green_Blink_Off = "Misc_RSM_Action_Code_Green_Blink_Off";

        public const string Misc_RSM_Action_Code_Green_Blink_Slow = "Misc_RSM_Action_Code_Green_Blink_Slow";

        public const string Misc_RSM_Action_Code_Green_Blink_Very_Fast = "Misc_RSM_Action_Code_Green_Blink_Very_Fast";

        /// <summary>
        /// Green_LED has Off, On and On_Continuous, the same three states that the Red_LED and
        /// Yellow_LED groups have.
        /// </summary>
        public const string Misc_RSM_Action_Code_Green_LED_Off = "Misc_RSM_Action_Code_Green_LED_Off";

        public const string Misc_RSM_Action_Code_Green_LED_On = "Misc_RSM_Action_Code_Green_LED_On";

        public const string Misc_RSM_Action_Code_Green_LED_On_Continuous = "Misc_RSM_Action_Code_Green_LED_On_Continuous";

        /// <summary>
        /// Here green stays on while red blinks; this group ends in Continuous where the blink
        /// groups end in Very_Fast.
        /// </summary>
        public const string Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Continuous = "Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Continuous";

        public const string Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Fast = "Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Fast";

        public const string Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Mid = "Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Mid";

        public const string Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Off = "Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Off";

        public const string Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Slow = "Misc_RSM_Action_Code_Green_LED_On_Red_Blink_Slow";

        /// <summary>
        /// Low_Mid_Hi_Beep__Slow_Green_LED_Blink stands alone and sorts between the green and red
        /// groups.
        /// </summary>
        public const string Misc_RSM_Action_Code_Low_Mid_Hi_Beep__Slow_Green_LED_Blink = "Misc_RSM_Action_Code_Low_Mid_Hi_Beep__Slow_Green_LED_Blink";

        public const string Misc_RSM_Action_Code_Red_Blink_Fast = "Misc_RSM_Action_Code_Red_Blink_Fast";

        public const string Misc_RSM_Action_Code_Red_Blink_Mid = "Misc_RSM_Action_Code_Red_Blink_Mid";

        public const string Misc_RSM_Action_Code_Red_Blink_Off = "Misc_RSM_Action_Code_Red_Blink_Off";

        public const string Misc_RSM_Action_Code_Red_Blink_Slow = "Misc_RSM_Action_Code_Red_Blink_Slow";

        public const string Misc_RSM_Action_Code_Red_Blink_Very_Fast = "Misc_RSM_Action_Code_Red_Blink_Very_Fast";

        public const string Misc_RSM_Action_Code_Red_LED_Off = "Misc_RSM_Action_Code_Red_LED_Off";

        public const string Misc_RSM_Action_Code_Red_LED_On = "Misc_RSM_Action_Code_Red_LED_On";

        public const string Misc_RSM_Action_Code_Red_LED_On_Continuous = "Misc_RSM_Action_Code_Red_LED_On_Continuous";

        /// <summary>
        /// Slow_Green_LED_Blink and Slow_Red_LED_Blink put the speed first, unlike the
        /// Red_Blink_Slow form above, so both spellings exist side by side.
        /// </summary>
        public const string Misc_RSM_Action_Code_Slow_Green_LED_Blink = "Misc_RSM_Action_Code_Slow_Green_LED_Blink";

        public const string Misc_RSM_Action_Code_Slow_Red_LED_Blink = "Misc_RSM_Action_Code_Slow_Red_LED_Blink";

        public const string Misc_RSM_Action_Code_Yellow_Blink_Fast = "Misc_RSM_Action_Code_Yellow_Blink_Fast";

        public const string Misc_RSM_Action_Code_Yellow_Blink_Mid = "Misc_RSM_Action_Code_Yellow_Blink_Mid";

        public const string Misc_RSM_Action_Code_Yellow_Blink_Off = "Misc_RSM_Action_Code_Yellow_Blink_Off";

        public const string Misc_RSM_Action_Code_Yellow_Blink_Slow = "Misc_RSM_Action_Code_Yellow_Blink_Slow";

        public const string Misc_RSM_Action_Code_Yellow_Blink_Very_Fast = "Misc_RSM_Action_Code_Yellow_Blink_Very_Fast";

        public const string Misc_RSM_Action_Code_Yellow_LED_Off = "Misc_RSM_Action_Code_Yellow_LED_Off";

        public const string Misc_RSM_Action_Code_Yellow_LED_On = "Misc_RSM_Action_Code_Yellow_LED_On";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Continuous = "Misc_RSM_Action_Code_Yellow_LED_On_Continuous";

        /// <summary>
        /// Yellow held on with green blinking has only four speeds, Fast, Mid, Off and Slow, with
        /// no Very_Fast entry; the red variant below has the same four.
        /// </summary>
        public const string Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Fast = "Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Fast";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Mid = "Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Mid";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Off = "Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Off";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Slow = "Misc_RSM_Action_Code_Yellow_LED_On_Green_Blink_Slow";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Fast = "Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Fast";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Mid = "Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Mid";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Off = "Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Off";

        public const string Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Slow = "Misc_RSM_Action_Code_Yellow_LED_On_Red_Blink_Slow";
    }
}
