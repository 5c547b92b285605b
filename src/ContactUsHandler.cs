/*
 * Exchanges messages with a remote contact service: it sends a player's message and, once a send
 * has been recorded in PlayerPrefs, fetches a reply and an optional reward at start, retrying
 * every 30 seconds on failure. A reply starting with '1' carries the text and a reward string
 * separated by '^'. The text raises OnMessageArrived, and the reward is applied unless its id
 * matches the stored one, then reported as consumed. Each request goes through AnalyticsHandler's
 * coroutine with the bundle id, version code and device id.
 */
using UnityEngine;
using System;

public class ContactUsHandler : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened component.
    /// </summary>
    public static ContactUsHandler instance;
    public string msg;
    public event Action OnMessageArrived;
    /// <summary>
    /// Pending reward panel setup, run once and cleared by Update.
    /// </summary>
    public Action rewardShowAction;

    void Awake()
    {
        instance = this;    
    }

    void Start()
    {
        GetData();
    }

    /// <summary>
    /// Fetching is allowed only after a successful send has stored the flag 1.
    /// </summary>
    bool CanDoFetch()
    {
        return PlayerPrefs.GetInt("contussnd") == 1;
    }

    void OnSend()
    {
        PlayerPrefs.SetInt("contussnd", 1);
    }

    public void GetData()
    {
        if (!CanDoFetch())
            return;
        
        string pid = ProjectSelector.BundleId();
        string vid = ProjectSelector.instance.VersionCode.ToString();
        // Reschedules GetData on this component after 30 seconds, so failures keep retrying until
        // a fetch succeeds.
        Action onError = () => {
            Invoke("GetData", 30);
            return;
        };

        Action<string> onSuccess = (string data) => {
                // A leading '0' is treated as failure and retried, and '1' is followed by
                // "message^reward". For example "1Thanks^r7*c50" gives msg "Thanks" and reward
                // "r7*c50". Any other reply is ignored.
                if (data.Length > 0 && data[0] == '0')
                {
                    onError();
                }
                else if(data.Length > 1 && data[0] == '1')
                {
                    string[] parts = data.Remove(0, 1).Split('^');
                    msg = parts[0];
                
                    if (OnMessageArrived != null)
                        OnMessageArrived();

                    string reward = parts[1];
                    ParseReward(reward);
                }
            };

        string file_Name = "contactus_get.php";
        string base_url = "https://api.example/bbls/";
        string url = base_url + file_Name;

        WWWForm getForm = new WWWForm();
        getForm.AddField("PID", pid);
        getForm.AddField("VID", vid);
        getForm.AddField("AID", AnalyticsHandler.instance.GetAndroidId());

        AnalyticsHandler.instance.StartCoroutine(AnalyticsHandler.instance.ServerCallNew(url, getForm, onSuccess, onError));
    }

    public void SendData(string message,Action<bool> succssesOrFailureNotifyAction)
    {
        string pid = ProjectSelector.BundleId();
        string vid = ProjectSelector.instance.VersionCode.ToString();

        Action onError = () => {
            succssesOrFailureNotifyAction(false);
            return;
        };

        Action<string> onSuccess = (string data) => {
            // Only an exact "1" counts as success, and it sets the flag that enables later
            // fetches.
            if(data.Equals("1"))
            {
                OnSend();
                succssesOrFailureNotifyAction(true);
            }
            else
            {
                succssesOrFailureNotifyAction(false);
            }
        };

        string file_Name = "contactus_send.php";
        string base_url = "https://api.example/bbls/";
        string url = base_url + file_Name;

        WWWForm getForm = new WWWForm();
        getForm.AddField("PID", pid);
        getForm.AddField("VID", vid);
        getForm.AddField("AID", AnalyticsHandler.instance.GetAndroidId());
        getForm.AddField("MSG", message);

        AnalyticsHandler.instance.StartCoroutine(AnalyticsHandler.instance.ServerCallNew(url, getForm, onSuccess, onError));
    }

    public void ConsumeReward()
    {
        if (!CanDoFetch())
            return;

        string pid = ProjectSelector.BundleId();
        string vid = ProjectSelector.instance.VersionCode.ToString();

        // On failure the whole fetch is retried rather than just this call. Because the reward id
        // is already stored, that repeat fetch only leads back to ConsumeReward.
        Action onError = () => {
            Invoke("GetData", 30);
            return;
        };

        // The consume response is not inspected.
        Action<string> onSuccess = (string data) => {
           

        };

        string file_Name = "contactus_con.php";
        string base_url = "https://api.example/bbls/";
        string url = base_url + file_Name;

        WWWForm getForm = new WWWForm();
        getForm.AddField("PID", pid);
        getForm.AddField("VID", vid);
        getForm.AddField("AID", AnalyticsHandler.instance.GetAndroidId());
        
        AnalyticsHandler.instance.StartCoroutine(AnalyticsHandler.instance.ServerCallNew(url, getForm, onSuccess, onError));
    }

    public bool CanShowIndication()
    {
        // True when the current message is not empty and differs from the last one marked seen
        // through ResponseSeen.
        return !PlayerPrefs.GetString("contusmsg").Equals(msg) && msg != string.Empty;
    }

    public void ResponseSeen()
    {
        PlayerPrefs.SetString("contusmsg", msg);
    }

    /// <summary>
    /// Parses an id followed by '*'-separated entries, each a one-letter type and a value. "c" adds
    /// coins to "cur", "l" raises "mlc" only upward, and "n" with "1" turns ads off. For example
    /// "r7*c50*l12" adds 50 coins and sets level 12 if the stored level is lower.
    /// </summary>
    void ParseReward(string reward)
    {
        if (reward.Length <= 1 || !reward.Contains("*"))
            return;

        string[] parts = reward.Split('*');

        string id = parts[0];

        if(PlayerPrefs.GetString("ctusrwd").Equals(id))
        {
            ConsumeReward();
        }
        else
        {
            int coins = 0;
            int level = 0;
            bool noads = false;
            for(int i = 1; i < parts.Length;i++)
            {
                if (parts[i].Length <= 1)
                    continue;

                string type = parts[i][0].ToString();
                string data = parts[i].Remove(0, 1);

                if(type == "c")
                {
                    int coinsAmount = 0;
                    // A failed parse leaves 0, so nothing is added.
                    int.TryParse(data, out coinsAmount);
                    PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + coinsAmount);
                    // Every c entry is added to the balance, but only the last amount is shown on
                    // the panel.
                    coins = coinsAmount;
                }
                else if(type == "l")
                {
                    int lvl = 0;
                    int.TryParse(data, out lvl);
                    if (PlayerPrefs.GetInt("mlc") < lvl)
                    {
                        PlayerPrefs.SetInt("mlc", lvl);
                        level = lvl;
                    }
                }
                else if(type == "n")
                {
                    if (data.Equals("1"))
                    {
                        AdsManager.SetNoAds();
                        noads = true;
                    }
                }

            }

            // The panel is queued only when something was actually granted.
            if(coins > 0 || noads || level > 0)
            {
                rewardShowAction = () => {
                    MapRewardPanel.instance.SetUp(coins, noads, level);
                };
            }

            // The id is stored before consuming, so fetching the same reward again does not grant
            // it twice.
            PlayerPrefs.SetString("ctusrwd", id);
            ConsumeReward();
            
        }

        
    }

    void Update()
    {
        // The reward can arrive before the panel instance exists, so the setup waits here until it
        // does.
        if(rewardShowAction != null && MapRewardPanel.instance != null)
        {
            rewardShowAction();
            rewardShowAction = null;
        }
    }



}
