// Stand-in for the iOS GameKit plugin's result types: only the members that GPManager's iOS
// handlers use.
using System;
using System.Collections.Generic;

public class ISN_Result
{
    public bool IsSucceeded;
}

public class GK_SaveResult : ISN_Result
{
}

public class GK_FetchResult : ISN_Result
{
    public List<GK_SavedGame> SavedGames = new List<GK_SavedGame>();
}

public class GK_SavedGame
{
    public event Action<GK_SaveDataLoaded> ActionDataLoaded;
    public byte[] Data;

    // Hands this game's Data to ActionDataLoaded.
    public void LoadData()
    {
        GK_SaveDataLoaded result = new GK_SaveDataLoaded();
        result.IsSucceeded = Data != null;
        result.SavedGame = this;
        if (ActionDataLoaded != null)
        {
            ActionDataLoaded(result);
        }
    }
}

public class GK_SaveDataLoaded : ISN_Result
{
    public GK_SavedGame SavedGame;
}
