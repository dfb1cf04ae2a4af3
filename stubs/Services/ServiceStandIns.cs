// Stand-ins for the services the game calls that are not rebuilt here: sound (AudioController), analytics
// (AnalyticsManager), achievements (AchievementManager), billing (IAPManager: always unpaid) and video ads
// (AdManager: shows no ad and reports it watched). Each logs what it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AudioController
{
    public static void Play(string sound)
    {
        Debug.Log("[sound] " + sound);
    }
}

public static class AnalyticsManager
{
    public static void PayloadCustomEvent(string eventName, Dictionary<string, object> payload)
    {
        Debug.Log("[analytics] " + eventName + " {" + string.Join(", ", payload.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}

public enum AchievementType { UnlockCharacter, UnlockTorch }

public static class AchievementManager
{
    public static void RegisterAchievement(AchievementType type, int index, int amount)
    {
        Debug.Log("[achievement] " + type + " " + index + " +" + amount);
    }
}

public static class IAPManager
{
    /// <summary>No store can take payment here: every purchase answers onFailure.</summary>
    public static void BuyProduct(string productId, Action<string> onSuccess, Action<string> onFailure)
    {
        Debug.Log("[billing] " + productId + ": not paid");
        onFailure(productId + " was not paid");
    }
}

public static class AdManager
{
    /// <summary>No ad network here: no ad is shown, and it counts as watched to the end.</summary>
    public static void ShowVideoAd(Action onComplete, Action onFailed, Action onCancelled)
    {
        Debug.Log("[ads] video ad stand-in");
        onComplete();
    }
}
