/*
 * Names action codes that switch a scanner's green and red LEDs on, off or blinking, plus one code
 * that beeps once with the green LED on. The values are fixed codes rather than a sequence, so
 * each member must keep its number.
 */
using System;

namespace NGScannerCommunication
{
    /// <summary>Beeper/LED action codes of the scanners (models with their own codes: LEDCodeMap).</summary>
    public enum BeeperLEDCode
    {
        Misc_RSM_Action_Code_Green_LED_Off = 42,
        Misc_RSM_Action_Code_Green_LED_On = 43,
        Misc_RSM_Action_Code_Red_LED_On = 47,
        Misc_RSM_Action_Code_Red_LED_Off = 48,
        Misc_RSM_Action_Code_Beep_1__Green_LED_On = 310,
        Misc_RSM_Action_Code_Slow_Green_LED_Blink = 411,
        Misc_RSM_Action_Code_Green_Blink_Very_Fast = 440,
        Misc_RSM_Action_Code_Green_Blink_Fast = 441,
        Misc_RSM_Action_Code_Green_Blink_Off = 444,
        Misc_RSM_Action_Code_Red_Blink_Very_Fast = 540,
        Misc_RSM_Action_Code_Red_Blink_Slow = 543,
        Misc_RSM_Action_Code_Red_Blink_Off = 544
    }
}
