/// <summary>
/// Ids of the localised texts; LocManager reads each one's text from Resources/Localisation.txt.
/// </summary>
public enum LocIDs
{
    ClaimPrize,
    Confirm_Ok,
    Confirm_Yes,
    Error_Network,
    Error_Network_Message,
    Generic_BatteryLife,
    Generic_Character,
    Generic_CriticalHit,
    Generic_Damage,
    Generic_Torch,
    Generic_TorchLength,
    Prize_Close,
    Purcahse_Failed,
    Unlock_Distance,
    Upgrade_Battery,
    Upgrade_Critical,
    Upgrade_Damage,
    Upgrade_Length,
    Watch_Ad_Character,
    Watch_Ad_Item,
    Watch_Ad_Torch
}
