/*
 * Builds the fixed catalogues of rewards the tree event can hand out: three boosts from one sprite
 * set, three from another, and three coin amounts. Each entry is a SinglePrize whose Name and
 * sprite are read when the list is built. Its giveOneAction closure only writes PlayerPrefs when
 * it is invoked, so building a list grants nothing. Callers pick an entry by index 0 to 2 and
 * invoke giveOneAction once to grant it. Names, sprite arrays and PlayerPrefs keys come from the
 * ReferanceHandler and OverRideEvents singletons, which must exist before any list is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

class PrizeManager
{


    /// <summary>
    /// Sprite array for the first boost list. Element n-1 belongs to boost id n, so the array needs
    /// at least three elements.
    /// </summary>
    static Sprite[] GetNonPlayObjectSprites()
    {
        return ReferanceHandler.instance.BottonBarBoostSprits;
    }

    static Sprite[] GetInGamePlayObjectSprites()
    {
        return ReferanceHandler.instance.InGameBoostSprits;
    }

    /// <summary>
    /// Returns new prizes for boost ids 1, 2 and 3, in that order, so a list index equals the id
    /// minus one. Each call creates fresh SinglePrize objects and closures.
    /// </summary>
    public static List<SinglePrize> GetNonPlayObjectsBoosts()
    {
        List<SinglePrize> prizes = new List<SinglePrize>();

        // Ids are 1-based and the sprite index subtracts one, so id 1 uses element 0.
        int brush_id = 1;
        SinglePrize brush = new SinglePrize();
        brush.Name = OverRideEvents.instance.GetBoostName(brush_id);
        brush.BoostSprite = GetNonPlayObjectSprites()[brush_id - 1];
        // Adds one to the stored count under this id's key. A missing key reads as 0, so the first
        // grant stores 1.
        brush.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(brush_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(brush_id)) + 1); };

        int hammer_id = 2;
        SinglePrize hammer = new SinglePrize();
        hammer.Name = OverRideEvents.instance.GetBoostName(hammer_id);
        hammer.BoostSprite = GetNonPlayObjectSprites()[hammer_id - 1];
        hammer.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(hammer_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(hammer_id)) + 1); };

        int wand_id = 3;
        SinglePrize wand = new SinglePrize();
        wand.Name = OverRideEvents.instance.GetBoostName(wand_id);
        wand.BoostSprite = GetNonPlayObjectSprites()[wand_id - 1];
        wand.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(wand_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(wand_id)) + 1); };

        prizes.Add(brush);
        prizes.Add(hammer);
        prizes.Add(wand);




        return prizes;
    }

    /// <summary>
    /// Same shape as GetNonPlayObjectsBoosts, but it uses the GetBoostPName and GetBoostPKey
    /// lookups and the in-game sprite array. The two lists therefore keep separate counters even
    /// for equal ids.
    /// </summary>
    public static List<SinglePrize> GetPlayObjectsBoosts()
    {
        List<SinglePrize> prizes = new List<SinglePrize>();

        int missle_id = 1;
        SinglePrize missile = new SinglePrize();
        missile.Name = OverRideEvents.instance.GetBoostPName(missle_id);
        missile.BoostSprite = GetInGamePlayObjectSprites()[missle_id - 1];
        missile.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(missle_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(missle_id)) + 1); };

        int bomb_id = 2;
        SinglePrize bomb = new SinglePrize();
        bomb.Name = OverRideEvents.instance.GetBoostPName(bomb_id);
        bomb.BoostSprite = GetInGamePlayObjectSprites()[bomb_id - 1];
        bomb.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(bomb_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(bomb_id)) + 1); };
        int disco_id = 3;
        SinglePrize disco = new SinglePrize();
        disco.Name = OverRideEvents.instance.GetBoostPName(disco_id);
        disco.BoostSprite = GetInGamePlayObjectSprites()[disco_id - 1];
        disco.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(disco_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(disco_id)) + 1); };


        prizes.Add(missile);
        prizes.Add(bomb);
        prizes.Add(disco);
        return prizes;
    }

    /// <summary>
    /// Returns three coin prizes worth 5, 10 and 15, added to the "cur" balance. All three share
    /// the ReferanceHandler coin sprite.
    /// </summary>
    public static List<SinglePrize> GetCoins()
    {
        List<SinglePrize> prizes = new List<SinglePrize>();


        SinglePrize fiveCoins = new SinglePrize();
        fiveCoins.Name = "5 Coins";
        fiveCoins.BoostSprite = ReferanceHandler.instance.Coin;
        // Example: with "cur" at 20 this stores 25. It then refreshes the on-screen balance only
        // if a Common instance and its text exist, so granting also works in scenes without that
        // display.
        fiveCoins.giveOneAction = () => { PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + 5);
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = PlayerPrefs.GetInt("cur").ToString() + "";
            }
        };

        SinglePrize tenCoins = new SinglePrize();
        tenCoins.Name = "10 Coins";
        tenCoins.BoostSprite = ReferanceHandler.instance.Coin;
        tenCoins.giveOneAction = () => { PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + 10);
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = PlayerPrefs.GetInt("cur").ToString() + "";
            }
        };


        SinglePrize fifteenCoins = new SinglePrize();
        fifteenCoins.Name = "15 Coins";
        fifteenCoins.BoostSprite = ReferanceHandler.instance.Coin;
        fifteenCoins.giveOneAction = () => { PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + 15);
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = PlayerPrefs.GetInt("cur").ToString() + "";
            }
        };

        prizes.Add(fiveCoins);
        prizes.Add(tenCoins);
        prizes.Add(fifteenCoins);

        return prizes;
    }


}

/// <summary>
/// Plain data holder for a prize: its display name, its icon, and the action that grants one unit
/// of it.
/// </summary>
class SinglePrize
{
    public string Name;
    public Sprite BoostSprite;
    public Action giveOneAction;

}
