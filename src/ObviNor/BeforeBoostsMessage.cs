using System;
using System.Collections;
using UnityEngine;

namespace ObviNor
{
    /// <summary>
    /// The message shown when a board game's level is won, before the boosts left on the board go
    /// off; it closes by itself after 1.5 s and then runs onClosed.
    /// </summary>
    public class BeforeBoostsMessage : MonoBehaviour
    {
        public void Show(Action onClosed)
        {
            gameObject.SetActive(true);
            StartCoroutine(CloseLater(onClosed));
        }

        IEnumerator CloseLater(Action onClosed)
        {
            yield return new WaitForSeconds(1.5f);
            gameObject.SetActive(false);
            onClosed();
        }
    }
}
