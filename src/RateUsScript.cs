using UnityEngine;

/// <summary>
/// The rate-us prompt; while it shows, no map ad comes.
/// </summary>
public class RateUsScript : MonoBehaviour
{
    public static RateUsScript instance;
    public bool IsShowingRateUs;

    void Awake()
    {
        instance = this;
    }
}
