/*
 * Shows the contact button's badge whenever the contact handler allows it, refreshing it when a
 * message arrives and by polling every two seconds; clicking opens the contact panel and hides the
 * badge.
 */
using UnityEngine;

public class ContactUsMapButton : MonoBehaviour
{
    public GameObject Indication;
    /// <summary>
    /// Starting at -3 lets the first Update pass the two-second check at once, since Time.time
    /// minus -3 is at least 3.
    /// </summary>
    float checkTime = -3;
    private void OnEnable()
    {
        if(ContactUsHandler.instance != null)
        {
            ContactUsHandler.instance.OnMessageArrived += OnMessageArrived;
        } 
    }
    private void OnDisable()
    {
        if(ContactUsHandler.instance != null)
        {
            ContactUsHandler.instance.OnMessageArrived -= OnMessageArrived;
        }
    }
    void OnMessageArrived()
    {
        Indication.SetActive(ContactUsHandler.instance.CanShowIndication());
    }
    void Update()
    {
        if(Time.time - checkTime < 2)
        {
            return;
        }
        checkTime = Time.time;

        Indication.SetActive(ContactUsHandler.instance.CanShowIndication());
    }
    public void OnClick()
    {
        Audio.instance.playSound("Click", 0.05f);
        ContactUsPanel.instance.Show();
        Indication.SetActive(false);
    }
}
