using System.Linq;
using UnityEngine;

/// <summary>
/// Knows the panel now in and the scene's pause and coin panels; on Awake it starts every
/// IManageStart of the scene, inactive ones too, lowest Priority first.
/// </summary>
public class PanelController : MonoBehaviour
{
    public static PanelController instance;

    public MenuPanel CurrentlyIn;
    public MenuPanel PauseGame;
    public GameCurrency GameCurrencyPanel;

    void Awake()
    {
        instance = this;
        foreach (IManageStart starter in FindObjectsOfType<MonoBehaviour>(true).OfType<IManageStart>().OrderBy(s => s.Priority()))
        {
            starter.ManageStart();
        }
    }
}
