using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton of the score areas, each with its score and coin, keyed like ListOfRails
/// (rotation*1000 + ceilx*10 + ceilz) and split by the quarter flag.
/// </summary>
public class ListOfScoreRails
{
    private class ScoreRail
    {
        public int score;
        public Transform coin;
    }

    private Dictionary<int, ScoreRail> scoreRailsQuarter = new Dictionary<int, ScoreRail>();
    private Dictionary<int, ScoreRail> scoreRailsStraight = new Dictionary<int, ScoreRail>();

    private static ListOfScoreRails instance = null;

    public static ListOfScoreRails GetInstance()
    {
        if (instance == null)
        {
            instance = new ListOfScoreRails();
        }
        return instance;
    }

    public static void Clear()
    {
        instance = null;
    }

    /// <summary>
    /// Empties the areas for a new level.
    /// </summary>
    public void SetCoinsJustStart()
    {
        scoreRailsQuarter.Clear();
        scoreRailsStraight.Clear();
    }

    /// <summary>
    /// Returns false where the area is held already.
    /// </summary>
    public bool AddScoreRail(int ceilx, int ceilz, int rotation, int score, bool isQuarter, Transform coin)
    {
        return (isQuarter ? scoreRailsQuarter : scoreRailsStraight)
            .TryAdd(rotation * 1000 + ceilx * 10 + ceilz, new ScoreRail { score = score, coin = coin });
    }

    /// <summary>
    /// Hands back the coin and drops the area only where key, flag and score match.
    /// </summary>
    public bool RemoveRailForScoreToArray(int ceilx, int ceilz, int rotation, int score, bool isQuarter, out Transform coin)
    {
        Dictionary<int, ScoreRail> table = isQuarter ? scoreRailsQuarter : scoreRailsStraight;
        int key = rotation * 1000 + ceilx * 10 + ceilz;
        ScoreRail scoreRail;
        coin = null;
        if (!table.TryGetValue(key, out scoreRail) || scoreRail.score != score)
            return false;
        table.Remove(key);
        coin = scoreRail.coin;
        return true;
    }
}
