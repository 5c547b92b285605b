using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Builds the three fixed prize pools the event draws from; each list always has three entries in a
/// set order.
/// </summary>
class PrizeManager
{


    static Sprite[] GetNonPlayObjectSprites()
    {
        // Sprite arrays are indexed by id minus one, so ids 1 to 3 need at least three sprites.
        return ReferanceHandler.instance.BottonBarBoostSprits;
    }

    static Sprite[] GetInGamePlayObjectSprites()
    {
        return ReferanceHandler.instance.InGameBoostSprits;
    }

    public static List<SinglePrize> GetNonPlayObjectsBoosts()
    {
        List<SinglePrize> l = new List<SinglePrize>();

        // Each id is a separate local, so each lambda captures its own value rather than a shared
        // variable.
        int brush_id = 1;
        SinglePrize r = new SinglePrize();
        r.Name = OverRideEvents.instance.GetBoostName(brush_id);
        r.BoostSprite = GetNonPlayObjectSprites()[brush_id - 1];
        // Each grant adds one to the stored boost count; a missing key reads as 0, so the first
        // grant stores 1.
        r.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(brush_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(brush_id)) + 1); };

        int hammer_id = 2;
        SinglePrize r1 = new SinglePrize();
        r1.Name = OverRideEvents.instance.GetBoostName(hammer_id);
        r1.BoostSprite = GetNonPlayObjectSprites()[hammer_id - 1];
        r1.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(hammer_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(hammer_id)) + 1); };

        int wand_id = 3;
        SinglePrize r2 = new SinglePrize();
        r2.Name = OverRideEvents.instance.GetBoostName(wand_id);
        r2.BoostSprite = GetNonPlayObjectSprites()[wand_id - 1];
        r2.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(wand_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(wand_id)) + 1); };

        l.Add(r);
        l.Add(r1);
        l.Add(r2);




        return l;
    }

    public static List<SinglePrize> GetPlayObjectsBoosts()
    {
        List<SinglePrize> l = new List<SinglePrize>();

        int missle_id = 1;
        SinglePrize r = new SinglePrize();
        // In-game boosts use the P name and key lookups, kept apart from the bar boosts above.
        r.Name = OverRideEvents.instance.GetBoostPName(missle_id);
        r.BoostSprite = GetInGamePlayObjectSprites()[missle_id - 1];
        r.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(missle_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(missle_id)) + 1); };

        int bomb_id = 2;
        SinglePrize r1 = new SinglePrize();
        r1.Name = OverRideEvents.instance.GetBoostPName(bomb_id);
        r1.BoostSprite = GetInGamePlayObjectSprites()[bomb_id - 1];
        r1.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(bomb_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(bomb_id)) + 1); };
        int disco_id = 3;
        SinglePrize r2 = new SinglePrize();
        r2.Name = OverRideEvents.instance.GetBoostPName(disco_id);
        r2.BoostSprite = GetInGamePlayObjectSprites()[disco_id - 1];
        r2.giveOneAction = () => { PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(disco_id),
            PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(disco_id)) + 1); };


        l.Add(r);
        l.Add(r1);
        l.Add(r2);
        return l;
    }

    public static List<SinglePrize> GetCoins()
    {
        List<SinglePrize> l = new List<SinglePrize>();


        SinglePrize r = new SinglePrize();
        r.Name = "5 Coins";
        r.BoostSprite = ReferanceHandler.instance.Coin;
        // Adds to the stored "cur" balance; the label is refreshed only when the shared currency
        // text exists in this scene.
        r.giveOneAction = () => { PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + 5);
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = PlayerPrefs.GetInt("cur").ToString() + "";
            }
        };

        SinglePrize r1 = new SinglePrize();
        r1.Name = "10 Coins";
        r1.BoostSprite = ReferanceHandler.instance.Coin;
        r1.giveOneAction = () => { PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + 10);
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = PlayerPrefs.GetInt("cur").ToString() + "";
            }
        };


        SinglePrize r2 = new SinglePrize();
        r2.Name = "15 Coins";
        r2.BoostSprite = ReferanceHandler.instance.Coin;
        r2.giveOneAction = () => { PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + 15);
            if (Common.instance != null && Common.instance.CurrencyText != null)
            {
                Common.instance.CurrencyText.text = PlayerPrefs.GetInt("cur").ToString() + "";
            }
        };

        l.Add(r);
        l.Add(r1);
        l.Add(r2);

        return l;
    }


}

/// <summary>
/// One prize: display name, sprite, and the action that grants it.
/// </summary>
class SinglePrize
{
    public string Name;
    public Sprite BoostSprite;
    public Action giveOneAction;

}
