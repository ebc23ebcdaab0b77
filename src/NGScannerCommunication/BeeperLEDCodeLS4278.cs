using System;

namespace NGScannerCommunication
{
    /// <summary>LS4278 codes beyond ApplicationManager's table: continuous LEDs are its plain "LED on" codes.</summary>
    public enum BeeperLEDCodeLS4278
    {
        Misc_RSM_Action_Code_Green_LED_On_Continuous = 270,
        Misc_RSM_Action_Code_Red_LED_On_Continuous = 280,
        Misc_RSM_Action_Code_Yellow_LED_On_Continuous = 290
    }
}
