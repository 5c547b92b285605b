using UnityEngine;

/// <summary>
/// Marks the pointing finger inside a board game's top panel, which TopPanel finds by this
/// component and hands to LevelObjectives.
/// </summary>
public class FingerScript : MonoBehaviour
{
}
