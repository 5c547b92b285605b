/*
 * Lays out the map screen's corner UI. At Awake it increments a stored counter and lets the ad
 * manager check for a map ad. At Start it first turns optional buttons on or off, then stacks each
 * corner's rects away from that corner's anchor. The visibility step must come first, because
 * SetPosition skips rects that are inactive in the hierarchy, so hidden buttons leave no gaps. Top
 * corners stack downward and bottom corners upward.
 */
using UnityEngine;

public class MapUIPositioner : MonoBehaviour
{
    public static MapUIPositioner instance;

    public RectTransform TopLeftAnchor;
    public RectTransform TopRightAnchor;
    public RectTransform BottomLeftAnchor;
    public RectTransform BottomRightAnchor;

    public RectTransform[] TopLeftSideRects;
    public RectTransform[] TopRightSideRects;
    public RectTransform[] BottomLeftSideRects;
    public RectTransform[] BottomRightSideRects;

    /// <summary>
    /// Space between stacked rects, in the anchor parent's local units.
    /// </summary>
    private const float GAP = 10;

    public GameObject SpecialOffer;
    public GameObject MapRateUsButton;
    public GameObject HeartsBar;
    public GameObject BonusLevelsEventButton;
    public GameObject DailyPrizeButton;
    public GameObject CompleteLevelsEventButton;
    public GameObject CollectStarsEventButton;
    public GameObject CollectItemsEventButton;
    public GameObject StartWithBoostEventButton;

    void Awake()
    {
        instance = this;
        // The map starts here: count the map shows ("msc") and check the map ad cadence.
        PlayerPrefs.SetInt("msc", PlayerPrefs.GetInt("msc") + 1);
        AdsManager.CheckShowAdMap();
    }

    public void Start()
    {
        PreSetPosition();
        SetPosition(TopLeftAnchor, TopLeftSideRects, false);
        SetPosition(TopRightAnchor, TopRightSideRects, false);
        SetPosition(BottomLeftAnchor, BottomLeftSideRects, true);
        SetPosition(BottomRightAnchor, BottomRightSideRects, true);
    }

    void PreSetPosition()
    {
        // Unity's overloaded comparison makes this true for a destroyed component, so nothing is
        // changed then.
        if (this == null)
        {
            return;
        }

        if (MapRateUsButton != null)
        {
            MapRateUsButton.SetActive(false);
        }

        if (SpecialOffer != null)
        {
            // The special offer needs both the override events and the analytics handler to allow
            // it.
            SpecialOffer.SetActive(
                OverRideEvents.instance.SpecialOfferActive() &&
                AnalyticsHandler.instance.CanShowSpecialOffer());
        }

        if (BonusLevelsEventButton != null)
        {
            BonusLevelsEventButton.SetActive(BonusEventHandler.CanShowEventButton());
        }

        if (DailyPrizeButton != null)
        {
            // The daily prize button also needs the stored "mlc" value with the normal-mode prefix
            // to be above 6.
            DailyPrizeButton.SetActive(DailyRewardPanel.CanShowDailyReward() &&
                                       PlayerPrefs.GetInt(
                                           "mlc" +
                                           Common.GetSpecificGameModePrefix(Common.EGAME_MODE.NORMAL)) > 6);
        }
    }

    /// <summary>
    /// When add is true the stack walks up from the anchor; when false it walks down. Each rect is
    /// centred half its scaled height past the running edge, and the edge then moves past its other
    /// half plus GAP. With anchor y 0, heights 100 and 50 and add false, the centres land at -50
    /// and -135.
    /// </summary>
    void SetPosition(RectTransform anchor, RectTransform[] array, bool add)
    {
        if (this == null || anchor == null)
        {
            return;
        }

        float gap = GAP;

        float tgtY = anchor.localPosition.y;

        for (int i = 0; i < array.Length; i++)
        {
            if (!array[i].gameObject.activeInHierarchy)
            {
                continue;
            }

            float sizeY = array[i].sizeDelta.y * array[i].transform.localScale.y;

            tgtY += sizeY * (add ? 0.5f : -0.5f);

            // The point is built in the anchor parent's local space and turned into a world
            // position, so rects under other parents still line up with the anchor's x.
            array[i].transform.position = anchor.parent.TransformPoint(new Vector3(anchor.localPosition.x,
                tgtY,
                0));

            tgtY += sizeY * (add ? 0.5f : -0.5f);

            tgtY += add ? gap : -gap;
        }
    }
}
