using System;

namespace NGScannerCommunication
{
    /// <summary>LS3578 codes beyond ApplicationManager's table: its LEDs stay on as their continuous codes.</summary>
    public enum BeeperLEDCodeLS3578
    {
        Misc_RSM_Action_Code_Green_LED_On = 47,
        Misc_RSM_Action_Code_Yellow_LED_On = 127
    }
}
