/*
 * Exposes a scene instance, ball set objects and random icon numbers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IconCreator : MonoBehaviour
{
	public static IconCreator instance;
	public const int setSize = 11;
	public GameObject[] BallsSets;

	void Awake()
    {
        instance = this;
    }

    public static string GetIcon()
	{
        // Integer Range excludes its upper bound, so this gives "1" through "10".
        return  UnityEngine.Random.Range(1, setSize).ToString();
    }
}
