using System;

namespace NGScannerCommunication
{
    public enum BeeperLEDCode
    {
        Misc_RSM_Action_Code_Beep_1__Green_LED_On,
        Misc_RSM_Action_Code_Green_Blink_Fast,
        Misc_RSM_Action_Code_Green_Blink_Off,
        Misc_RSM_Action_Code_Green_Blink_Very_Fast,
        Misc_RSM_Action_Code_Green_LED_Off,
        Misc_RSM_Action_Code_Green_LED_On,
        Misc_RSM_Action_Code_Red_Blink_Off,
        Misc_RSM_Action_Code_Red_Blink_Slow,
        Misc_RSM_Action_Code_Red_Blink_Very_Fast,
        Misc_RSM_Action_Code_Red_LED_Off,
        Misc_RSM_Action_Code_Red_LED_On,
        Misc_RSM_Action_Code_Slow_Green_LED_Blink
    }
}
