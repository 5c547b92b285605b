using UnityEngine;

/// <summary>
/// The tile and border colours of the web creator's look for the board games' tiles
/// (Tile.SetGraphicsWC).
/// </summary>
public class WebCreatorGraphicPool : MonoBehaviour
{
    public static WebCreatorGraphicPool instance;
    public Color[] TileColors;
    public Color BoarderColor;

    void Awake()
    {
        instance = this;
    }
}
