/*
 * Drives an invite-reward panel: it asks the server for invite progress each time it is enabled,
 * then lets the player claim tiered invite rewards and two rebate balances, and copy or share a
 * personal link. Socket callbacks do not touch the UI; they only queue messages, and Update
 * removes one per frame and sends it to a handler by its cid. Each handler checks the reply's
 * code, and only 1 leads to UI and user-data updates. Click handlers send requests with the same
 * cids that their replies carry back.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class InviteMissionScript : YZSocket.AbstractNetCallback
{
    public UILabel takedLbl;
    public UILabel rebateLbl;
    public UIButton rebateBtn;
    public UILabel rebatesLbl;
    public UIButton rebatesBtn;

    public GameObject[] numItem;
    public UILabel shareLbl;
    public SYNEVAN.SdkScript sdk;

    /// <summary>
    /// Tracks whether the two socket events are subscribed, so repeated enable/disable cycles add
    /// and remove the handlers exactly once each.
    /// </summary>
    private bool bInitDelegate = false;
    /// <summary>
    /// Queue filled by dataCallback and drained by Update, one message per frame.
    /// </summary>
    protected System.Collections.Generic.List<YZSocket.Message> messageList
               = new System.Collections.Generic.List<YZSocket.Message>();
    /// <summary>
    /// Format template whose {0} is filled with the current user id, both for the label and for
    /// sharing.
    /// </summary>
    private string m_strShareURL = "http://game.example/share/{0}.html";

    void Awake()
    {
        initNetWork();
        // Builds the share link once; copyIt later copies this label text as shown.
        shareLbl.text = string.Format(m_strShareURL, SYNEVAN.UserInfo.getInstance().getUserId());
    }
    void OnEnable()
    {
        if (!bInitDelegate)
        {
            bInitDelegate = true;
            sclient.CallBack_Invite_Reward_Event += new YZSocket.Constant.CallBack_Invite_Reward_Delegate(dataCallback);
            sclient.CallBack_Invite_Info_Event += new YZSocket.Constant.CallBack_Invite_Info_Delegate(dataCallback);
        }
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        // Requests the panel info (cid 5014) on every enable, so the panel refreshes each time it
        // is shown.
        sclient.send(5014, ht);
    }

    void OnDisable()
    {
        if (bInitDelegate)
        {
            sclient.CallBack_Invite_Reward_Event -= new YZSocket.Constant.CallBack_Invite_Reward_Delegate(dataCallback);
            sclient.CallBack_Invite_Info_Event -= new YZSocket.Constant.CallBack_Invite_Info_Delegate(dataCallback);
            bInitDelegate = false;
        }
    }

    public void dataCallback(YZSocket.Message message)
    {
        // Only queues the message; the UI is updated later in Update.
        messageList.Add(message);
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Kept as a field so the catch block can log the message that failed.
    /// </summary>
    YZSocket.Message o;
    // Update is called once per frame
    void Update()
    {
        if (messageList.Count > 0)
        {
            o = messageList[0];
            // The message is removed before it is processed, so one that throws is logged and
            // dropped instead of retried each frame.
            messageList.Remove(o);
            try
            {
                dataCallbackProcess(o);
            }
            catch (System.Exception e)
            {
                Debug.Log(o.cid + " data: " + o.getJData());
                Debug.LogException(e);
            }
        }
    }

    void dataCallbackProcess(YZSocket.Message msg)
    {
        // Replies with any other cid are ignored.
        switch (msg.cid)
        {
            case 5011: numReward(msg.getJData()); break;
            case 5012: rebateReward(msg.getJData()); break;
            case 5013: rebatesReward(msg.getJData()); break;
            case 5014: loadInfo(msg.getJData()); break;
        }
    }

    /// <summary>
    ///Nums the reward. 
    /// </summary>
    /// <param name="o">o.</param>
    public void Click_get_num_reward(GameObject o)
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        // The tier number is taken from the clicked object's name, e.g. "Container10" becomes
        // "10".
        ht.Add("num", o.name.Replace("Container", string.Empty));
        sclient.send(5011, ht);
    }

    public void Click_get_rebate_reward()
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        sclient.send(5012, ht);
    }
    public void Click_get_rebates_reward()
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        sclient.send(5013, ht);
    }

    void loadInfo(JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        // Any code other than 1 leaves the panel unchanged.
        if (code == 1)
        {
            JsonData info = data["info"];
            takedLbl.text = ConvertUtil.ToString(info["taked"]);
            long rebate = ConvertUtil.ToInt64(info["rebate"]);
            long rebates = ConvertUtil.ToInt64(info["rebates"]);
            rebateLbl.text = "x" + rebate;
            rebatesLbl.text = "x" + rebates;
            enabledBtn(rebateBtn, rebate > 0);
            enabledBtn(rebatesBtn, rebates > 0);
            // The reward array lists the tiers already claimed, turned into a set for lookup.
            JsonData reward = data["reward"];
            int num = reward.Count;
            System.Collections.Generic.HashSet<int> hs = new System.Collections.Generic.HashSet<int>();
            for (int i = 0; i < num; i++)
            {
                hs.Add(ConvertUtil.ToInt32(reward[i]));
            }
            // Each of the five items stands for a tier of 1, 5, 10, 20 or 30 invites. For example,
            // with num 7 and reward [1], item 0 shows as claimed, item 1 can be claimed, and items
            // 2 to 4 stay disabled.
            int n = ConvertUtil.ToInt32(info["num"]);
            setNumItem(numItem[0], n >= 1, hs.Contains(1));
            setNumItem(numItem[1], n >= 5, hs.Contains(5));
            setNumItem(numItem[2], n >= 10, hs.Contains(10));
            setNumItem(numItem[3], n >= 20, hs.Contains(20));
            setNumItem(numItem[4], n >= 30, hs.Contains(30));
        }
    }

    void setNumItem(GameObject o, bool bget, bool geted)
    {
        GameObject rw = o.transform.FindChild("reward").gameObject;
        GameObject rwed = o.transform.FindChild("rewarded").gameObject;
        // Claimed wins over reached: a claimed tier always shows only its "rewarded" child.
        if (geted)
        {
            rw.SetActive(false);
            rwed.SetActive(true);
        }
        else
        {
            // An unclaimed tier shows "Label" with an enabled button once reached, and "noLabel"
            // with a disabled button until then.
            rw.transform.FindChild("Label").gameObject.SetActive(bget);
            rw.transform.FindChild("noLabel").gameObject.SetActive(!bget);
            rw.GetComponent<UIButton>().isEnabled = bget;
            rw.SetActive(true);
            rwed.SetActive(false);
        }
    }

    void numReward(JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == 1)
        {
            string num = ConvertUtil.ToString(data["num"]);
            // Refreshes the user's data from the reply's user object before showing the gold
            // amount in a tip.
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
            SYNEVAN.TipsWidget.showTip("恭喜您领取了" + data["gold"] + "金币奖励");
            foreach (GameObject o in numItem)
            {
                // Finds the item by name suffix, so "Container1" matches num "1" while
                // "Container10" does not. Only the first match is marked claimed.
                if (o.name.EndsWith(num))
                {
                    setNumItem(o, true, true);
                    break;
                }
            }
        }
        else if (code == -514)
        {
            SYNEVAN.TipsWidget.showTip("您还未完成任务，无法领取奖励");
        }
    }

    void rebateReward(JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == 1)
        {
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
            SYNEVAN.TipsWidget.showTip("恭喜您领取了" + data["gold"] + "金币奖励");
            // After a claim the balance label shows zero and the button is disabled until the next
            // loadInfo.
            rebateLbl.text = "0";
            enabledBtn(rebateBtn, false);
        }
        else if (code == -512)
        {
            SYNEVAN.TipsWidget.showTip("您还没有奖励可以领取");
        }
    }

    void rebatesReward(JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == 1)
        {
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
            SYNEVAN.TipsWidget.showTip("恭喜您领取了" + data["gold"] + "金币奖励");
            rebatesLbl.text = "0";
            enabledBtn(rebatesBtn, false);
        }
        else if (code == -513)
        {
            SYNEVAN.TipsWidget.showTip("您还没有奖励可以领取");
        }
    }

    void enabledBtn(UIButton btn, bool enabled)
    {
        btn.isEnabled = enabled;
        // Each button needs children named "Label" and "noLabel", which are toggled opposite to
        // each other.
        btn.transform.FindChild("Label").gameObject.SetActive(enabled);
        btn.transform.FindChild("noLabel").gameObject.SetActive(!enabled);
    }

    public void copyIt()
    {
        sdk.copyString(shareLbl.text);
        SYNEVAN.TipsWidget.showTip("亲，复制好了哟！");
    }
    public void shareIt()
    {
        // Rebuilds the link from the current user id rather than reading the label.
        sdk.startShare(string.Format(m_strShareURL, SYNEVAN.UserInfo.getInstance().getUserId()));
    }

    public override void netError()
    {

    }
}
