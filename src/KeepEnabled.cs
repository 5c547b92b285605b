/*
 * Turns any listed component that was switched off back on, checking again every frame.
 */
using UnityEngine;

public class KeepEnabled : MonoBehaviour
{
    public MonoBehaviour[] keepAlive;

    void Start()
    {
        // Applies the rule at once rather than waiting for the first Update.
        Update();
    }

    void Update()
    {
        for (int i = 0; i < keepAlive.Length; i++)
        {
            if (keepAlive[i] != null && !keepAlive[i].enabled)
            {
                keepAlive[i].enabled = true;
            }
        }
    }
}
