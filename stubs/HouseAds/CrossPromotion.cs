// Stand-in for the house-ads (cross-promotion) service: it always has one promoted game to offer,
// and the house-ad view reports each ad it would show with Debug.Log.
using UnityEngine;

public class CPdata
{
    public string name;
    public string url;
}

public class CrossPromotion : MonoBehaviour
{
    public static CrossPromotion instance;
    readonly CPdata promoted = new CPdata { name = "Another Puzzle", url = "https://example.com/another-puzzle" };

    void Awake() { instance = this; }

    public CPdata GetCP() { return promoted; }
}

public class CrossPromotionAd : MonoBehaviour
{
    public static CrossPromotionAd instance;

    void Awake() { instance = this; }

    public void Show(CPdata data) { Debug.Log("House ad shown: " + data.name + " " + data.url); }
}
