/*
 * Keeps each effect object cycling for as long as the component is enabled. Each one waits a
 * random 0–1 s, appears with a sound for `effectDuration`, hides for 0.1 s, and then starts the
 * cycle again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireworksController : MonoBehaviour
{
    public GameObject[] Effects;
    public float effectDuration;
    private void OnEnable()
    {
        for (int i = 0; i < Effects.Length; i++)
        {
            Effects[i].SetActive(false);
            StartCoroutine(EffectsC(Effects[i], Random.Range(0f, 1f)));
        }
    }

    IEnumerator EffectsC(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.SetActive(true);
        Audio.instance.playSound("Firework", 0.05f);
        yield return new WaitForSeconds(effectDuration);
        obj.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(EffectsC(obj, Random.Range(0f, 1f)));
    }
}
