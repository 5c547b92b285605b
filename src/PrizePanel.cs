/*
 * Plays the game-win sound each time the prize panel is enabled, and stores itself as the static
 * instance in ManageStart.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizePanel : MonoBehaviour, IManageStart
{
    public static PrizePanel instance;
    
    public Image[] Images;
    public Text[] Texts;

    public void ManageStart()
    {
        instance = this;
    }

    public int Priority()
    {
        return 1;
    }

    void OnEnable()
    {
        Audio.instance.playSound("GameWin");
    }
}
