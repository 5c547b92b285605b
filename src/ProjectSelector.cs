using UnityEngine;

/// <summary>
/// Which game the app serves, with its top panel type, bundle id and version.
/// </summary>
public class ProjectSelector : MonoBehaviour
{
    public enum GameType { BubbleShooter, ObviNorTwo, MatchThreeTwo }

    public static ProjectSelector instance;
    public GameType CurrentGameType;
    public int GuiType = 1;
    public int VersionCode = 1;

    void Awake()
    {
        instance = this;
    }

    public static string BundleId()
    {
        return "com.example." + instance.CurrentGameType.ToString().ToLower();
    }
}
