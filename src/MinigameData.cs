using System;

/// <summary>
/// A tournament's metadata: which minigame it plays.
/// </summary>
[Serializable]
public class MinigameData
{
    public MinigameManager.MinigameType minigameType;
}
