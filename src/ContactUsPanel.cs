/*
 * Contact panel that shows either a blank message form or the handler's reply with its own answer
 * field, depending on whether the handler's msg differs from string.Empty. Sending goes through
 * the handler, whose callback reports the result only while this panel is still the current one.
 * Finishing the entry into the panel while a reply is present marks that reply as seen.
 */
using UnityEngine;
using UnityEngine.UI;
public class ContactUsPanel : MenuPanel,IManageStart
{
    public static ContactUsPanel instance;
    public GameObject NormalPanel,ResponsePanel;
    public Text ResponseText;
    public InputField ResponseInput;
    public InputField NormalInput;
    public GameObject DidSendParent;
    public Text DidSendText;
    public void ManageStart()
    {
        Init();
    }
    public int Priority()
    {
        return 0;
    }
    void Init()
    {
        instance = this;
    }
    public override void Show()
    {
        base.Show();
        if(HaveResponse())
        {
           ResponseText.text = ContactUsHandler.instance.msg;
        }

        NormalPanel.SetActive(!HaveResponse());
        ResponsePanel.SetActive(HaveResponse());
    }
    bool HaveResponse()
    {
        return ContactUsHandler.instance.msg != string.Empty;
    }
    public void SendOnClick()
    {
        // The reply panel and the normal panel each have their own input, so the text is read from
        // whichever one Show made visible.
        string toSend = HaveResponse() ? ResponseInput.text : NormalInput.text;
        if(toSend.Length == 0)
        {
            DidSendParent.SetActive(true);
            DidSendText.text = "Message is empty";
        }
        else
        {
            ContactUsHandler.instance.SendData(toSend, MessageSentNotify);
            Audio.instance.playSound("Click", 0.05f);
        }
    }
    public void MessageSentNotify(bool succsses)
    {
        if(PanelController.instance.CurrentlyIn != this)
        {
            return;
        }
        DidSendParent.SetActive(true);
        DidSendText.text = succsses ? "Message Sent" : "Error occurred Please Try Again";
    }
    public override void OnFinishEnter()
    {
        if(HaveResponse())
        {
            ContactUsHandler.instance.ResponseSeen();
        }
    }
}
