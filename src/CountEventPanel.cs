/*
 * Fills a reusable event panel from a CountEventPanelData and then shows it. The collect button is
 * rewired on each call to run the data's OnCollect and then close the panel. Whether OnCollect is
 * set picks either the big background with a chest (dark until collectable, animated once it is)
 * or the small background with no chest.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountEventPanel : MenuPanel, IManageStart
{
    public static CountEventPanel instance;

    [SerializeField]
    private Text title;
    [SerializeField]
    private Text description;

    [SerializeField]
    private Button collectPrizeButton;
    [SerializeField]
    private GameObject finger;
    [SerializeField]
    private Image[] icons;
    [SerializeField]
    private Text[] iconsTexts;
    [SerializeField]
    private Image barFront;

    [SerializeField]
    private GameObject darkChest;
    [SerializeField]
    private GameObject animChest;
    [SerializeField]
    private GameObject backBig;
    [SerializeField]
    private GameObject backSmall;

    public void ManageStart()
    {
        instance = this;
    }

    public int Priority()
    {
        return 1;
    }

    public void SetUp(CountEventPanelData data)
    {
        barFront.fillAmount = data.barFillPrecent;
        finger.SetActive(data.canCollect);
        collectPrizeButton.interactable = data.canCollect;
        // Clearing first keeps listeners from earlier SetUp calls from stacking up and firing old
        // callbacks.
        collectPrizeButton.onClick.RemoveAllListeners();
        collectPrizeButton.onClick.AddListener(() => {
            data.OnCollect?.Invoke();
        });
        collectPrizeButton.onClick.AddListener(()=> {
            OnClickClosePanel();
        });
        title.text = data.title;
        description.text = data.description;

        darkChest.SetActive(!data.canCollect && data.OnCollect != null);
        animChest.SetActive(data.canCollect && data.OnCollect != null);
        backSmall.SetActive(data.OnCollect == null);
        backBig.SetActive(data.OnCollect != null);

        // data.icons and data.iconsTexts need at least as many entries as the panel's icons and
        // iconsTexts, since each slot reads its matching index; a null sprite or empty text hides
        // that slot.
        for (int i = 0; i < icons.Length; i++)
        {
            if (data.icons[i] == null)
            {
                icons[i].gameObject.SetActive(false);
            }
            else
            {
                icons[i].gameObject.SetActive(true);
                icons[i].sprite = data.icons[i];
            }
        }
        for (int i = 0; i < iconsTexts.Length; i++)
        {
            if (String.IsNullOrEmpty(data.iconsTexts[i]))
            {
                iconsTexts[i].gameObject.SetActive(false);
            }
            else
            {
                iconsTexts[i].gameObject.SetActive(true);
                iconsTexts[i].text = data.iconsTexts[i];
            }
        }

        Show();
    }
}
public class CountEventPanelData
{
    public string title;
    public string description;
    public Sprite[] icons;
    public string[] iconsTexts;
    /// <summary>
    /// Assigned straight to the bar's fillAmount, which reads it on a 0 to 1 scale.
    /// </summary>
    public float barFillPrecent;
    public bool canCollect;

    public Action OnCollect;
}
