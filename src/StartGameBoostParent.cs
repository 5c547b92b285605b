/*
 * Runs one start-screen boost slot: the owned count lives in PlayerPrefs under a per-index key, a
 * click toggles an owned boost or opens the purchase panel, and OnUse spends one. SetUp must come
 * first, as it sets the sprite and name.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartGameBoostParent : MonoBehaviour
{
	public Image Boost;

	public Text CountText;

	public GameObject GreenV;

	public GameObject Plus;

	public int index;

	private bool active;

	private int count;

	private Sprite boostSprite;

	private string boostName;

	private const int boostPrice = 12;

	public void SetUp(int boostIndex)
	{
		index = boostIndex;
		// Indices start at 1, so boost 3 takes sprite slot 2.
		boostSprite = ReferanceHandler.instance.InGameBoostSprits[index - 1];
		boostName = OverRideEvents.instance.GetBoostPName(index);
		Refresh();
	}

	public void Refresh()
	{
		count = PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(index), 0);
		Boost.sprite = boostSprite;
		CountText.text = count.ToString();
		// When active only the check mark shows; otherwise the count, or the plus when none are
		// owned.
		CountText.gameObject.SetActive(!active && count > 0);
		GreenV.SetActive(active);
		Plus.SetActive(!active && !(count > 0));
	}

	public bool IsActive()
	{
		return active;
	}

	public void OnClick()
	{
		Audio.instance.playSound("Click", 0.05f);
		if (count > 0)
		{
			active = !active;
			Refresh();
		}
		else
		{
			int price = boostPrice;
			if (index == 3)
			{
				price = 24;
			}
			ObviNor.BuyBoostPanel.instance.ShowAfterClose = StartGamePanel.instance;
			ObviNor.BuyBoostPanel.instance.SetUp(boostSprite, boostName, price, Buy);
			ObviNor.BuyBoostPanel.instance.Show();
		}
	}

	public void OnUse()
	{
		int owned = PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(index));
		owned--;
		PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(index), owned);
	}

	private void Buy()
	{
		int owned = PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(index));
		owned += 3;
		PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(index), owned);
		// Buying adds three uses and switches the slot on if it was off.
		active = !active;
		Refresh();
	}
}
