using UnityEngine;
using System.Collections;

public static class LoginBonus
{
    public const int LoginBonusRepairKits_ = 5;
    
    ///////////////
    /// Users get free repair kits once a day when they log in. The date the bonus was taken
    /// is added to the save file, so the bonus is only given once per date.
    ///////////////
    
    private static System.DateTime FindTodaysDate()
    {
        // Uses the UTC date, so the bonus day changes at UTC midnight, not at the player's local
        // midnight.
        return System.DateTime.UtcNow.Date;
    }
    
    public static bool ReceivedTodaysLoginBonus()
    {
        System.DateTime simpleDate = FindTodaysDate();
        
        System.Collections.ArrayList repairKitDates = (System.Collections.ArrayList)ClawSaveManager.GetSaveableType(ClawSaveManager.SaveableType.TakenFreeRepairKitDates);
        
        bool receivedLoginBonus = false;
        
        // Dates are matched as strings from the default ToString(), so a change in culture format
        // could stop old entries matching.
        string simpleDateString = simpleDate.ToString();
        foreach (string dateString in repairKitDates)
        {
            if (simpleDateString == dateString)
            {
                receivedLoginBonus = true;
                break;
            }
        }

        return receivedLoginBonus;
    }
    
    public static void AddTodaysLoginBonusToRecord()
    {
        System.DateTime simpleDate = FindTodaysDate();
        System.Collections.ArrayList repairKitDates = (System.Collections.ArrayList)ClawSaveManager.GetSaveableType(ClawSaveManager.SaveableType.TakenFreeRepairKitDates);

        // Adds an entry on every call; it does not check whether today is already recorded.
        repairKitDates.Add(simpleDate.ToString());

        ClawSaveManager.SetSaveableType(ClawSaveManager.SaveableType.TakenFreeRepairKitDates, repairKitDates);
    }
}
