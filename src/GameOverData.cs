/*
 * Serializable result of one finished game: outcome, score, moves used, booster use and purchases.
 */
using UnityEngine;

[System.Serializable]
public class GameOverData
{
    public bool win, reward;
    public int score;
    public int movesUsed=0;
    public bool useBooster = false, startedWithBooster = false;
    public bool boughtMoves = false, boughtBoost = false, boughtCoins = false;
}
