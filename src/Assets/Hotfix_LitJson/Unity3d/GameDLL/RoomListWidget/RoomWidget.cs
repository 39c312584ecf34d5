/*
 * Shows a room-selection window in one of two modes, a middle-hall view with three rooms or a
 * high-hall view with three others, and keeps each room's "{n}人在玩" label up to date. openMidLevel
 * or openHighLevel stores the mode in m_kOnlineType before activating the object, so the OnEnable
 * that activation triggers registers the three matching static OnlineNumTimer listeners. OnDisable
 * removes the same three by reading that field again. The open methods also fill the labels once
 * from onlineTimer's current counts, and later changes arrive through the listeners. clickJoinRoom
 * passes the clicked button's room id to game.
 */
using UnityEngine;
using YZSocket;
using LitJson;


public class RoomWidgetScript : MonoBehaviour
{
    public SYNEVAN.JoinGame game;
    /// <summary>
    /// Starts as kHallMiddle, so enabling the object without an open call subscribes the
    /// middle-hall listeners. OnDisable picks which listeners to remove from this field, so it has
    /// to hold the same value it had when OnEnable ran.
    /// </summary>
    private SYNEVAN.OnlineType m_kOnlineType = SYNEVAN.OnlineType.kHallMiddle;
    public UILabel winTitle;
    public GameObject HighView;
    public GameObject MidView;
    public SYNEVAN.OnlineNumTimer onlineTimer;
    private bool bInitControl = false;

    UILabel labMiddle;
    UILabel labAdvance;
    UILabel labProps;
    UILabel labRegal;
    UILabel labImperial;
    UILabel labUltimate;


    /// <summary>
    /// Looks the labels up by child path once. A path that doesn't resolve leaves its field null,
    /// and the update methods then skip that label.
    /// </summary>
    void initControl()
    {
        labMiddle = transform.findComponent<UILabel>("bg/midLevel/btn_4/playUserlbl");
        labAdvance = transform.findComponent<UILabel>("bg/midLevel/btn_5/playUserlbl");
        labProps = transform.findComponent<UILabel>("bg/midLevel/btn_2/playUserlbl");

        labRegal = transform.findComponent<UILabel>("bg/higLevel/btn_6/playUserlbl");
        labImperial = transform.findComponent<UILabel>("bg/higLevel/btn_7/playUserlbl");
        labUltimate = transform.findComponent<UILabel>("bg/higLevel/btn_8/playUserlbl");
    }

	void OnEnable () 
    {
        if (!bInitControl)
        {
            initControl();
            bInitControl = true;
        }

        // Only the three room types of the current mode are listened to, so the hidden view's
        // labels are not updated while this one is shown.
        if (m_kOnlineType == SYNEVAN.OnlineType.kHallMiddle)
        {
            SYNEVAN.OnlineNumTimer.addOnlineListener(SYNEVAN.OnlineType.kMiddle, updateMiddle);
            SYNEVAN.OnlineNumTimer.addOnlineListener(SYNEVAN.OnlineType.kAdvance, updateAdvance);
            SYNEVAN.OnlineNumTimer.addOnlineListener(SYNEVAN.OnlineType.kProps, updateProps);
        }
        else if(m_kOnlineType == SYNEVAN.OnlineType.kHallRegal)
        {
            SYNEVAN.OnlineNumTimer.addOnlineListener(SYNEVAN.OnlineType.kRegal, updateRegal);
            SYNEVAN.OnlineNumTimer.addOnlineListener(SYNEVAN.OnlineType.kImperial, updateImperial);
            SYNEVAN.OnlineNumTimer.addOnlineListener(SYNEVAN.OnlineType.kUltimate, updateUltimate);
        }
    }


    void OnDisable()
    {
        if (m_kOnlineType == SYNEVAN.OnlineType.kHallMiddle)
        {
            SYNEVAN.OnlineNumTimer.removeOnlineListener(SYNEVAN.OnlineType.kMiddle, updateMiddle);
            SYNEVAN.OnlineNumTimer.removeOnlineListener(SYNEVAN.OnlineType.kAdvance, updateAdvance);
            SYNEVAN.OnlineNumTimer.removeOnlineListener(SYNEVAN.OnlineType.kProps, updateProps);
        }
        else if (m_kOnlineType == SYNEVAN.OnlineType.kHallRegal)
        {
            SYNEVAN.OnlineNumTimer.removeOnlineListener(SYNEVAN.OnlineType.kRegal, updateRegal);
            SYNEVAN.OnlineNumTimer.removeOnlineListener(SYNEVAN.OnlineType.kImperial, updateImperial);
            SYNEVAN.OnlineNumTimer.removeOnlineListener(SYNEVAN.OnlineType.kUltimate, updateUltimate);
        }
    }

	void Awake () 
    {

	}

	void Start () 
    {
       

	}

    public void openHighLevel()
    {
        m_kOnlineType = SYNEVAN.OnlineType.kHallRegal;
        gameObject.SetActive(true);
        winTitle.text = "[b]富豪场[-]";
        HighView.SetActive(true);
        MidView.SetActive(false);
        // Without a timer instance the labels keep whatever text they last had, and only listener
        // callbacks update them.
        if(onlineTimer == null)
        {
            return;
        }
        int nTotal = onlineTimer.getOnlineNum(SYNEVAN.OnlineType.kRegal);
        updateRegal(nTotal);
        nTotal = onlineTimer.getOnlineNum(SYNEVAN.OnlineType.kImperial);
        updateImperial(nTotal);
        nTotal = onlineTimer.getOnlineNum(SYNEVAN.OnlineType.kUltimate);
        updateUltimate(nTotal);
    }

    public void openMidLevel()
    {
        m_kOnlineType = SYNEVAN.OnlineType.kHallMiddle;
        gameObject.SetActive(true);
        winTitle.text = "[b]进阶场[-]";
        HighView.SetActive(false);
        MidView.SetActive(true);
        if(onlineTimer == null)
        {
            return;
        }
        int nTotal = onlineTimer.getOnlineNum(SYNEVAN.OnlineType.kMiddle);
        updateMiddle(nTotal);
        nTotal = onlineTimer.getOnlineNum(SYNEVAN.OnlineType.kAdvance);
        updateAdvance(nTotal);
        nTotal = onlineTimer.getOnlineNum(SYNEVAN.OnlineType.kProps);
        updateProps(nTotal);
    }

    #region 更新在线状态

    /// <summary>
    /// Serves both as a listener and for the initial fill; a count of 25 becomes "25人在玩".
    /// </summary>
    private void updateMiddle(int nTotal)
    {
        if(labMiddle != null)
        {
            labMiddle.text = string.Format("{0}人在玩", nTotal);
        }
    }

    private void updateAdvance(int nTotal)
    {
        if (labAdvance != null)
        {
            labAdvance.text = string.Format("{0}人在玩", nTotal);
        }
    }

    private void updateProps(int nTotal)
    {
        if (labProps != null)
        {
            labProps.text = string.Format("{0}人在玩", nTotal);
        }
    }


    private void updateRegal(int nTotal)
    {
        if(labRegal != null)
        {
            labRegal.text = string.Format("{0}人在玩", nTotal);
        }
    }

    private void updateImperial(int nTotal)
    {
        if (labImperial != null)
        {
            labImperial.text = string.Format("{0}人在玩", nTotal);
        }
    }

    private void updateUltimate(int nTotal)
    {
        if (labUltimate != null)
        {
            labUltimate.text = string.Format("{0}人在玩", nTotal);
        }
    }


    /// <summary>
    /// Finds the child named "btn_" plus id under p (id "6" gives "btn_6") and passes count to its
    /// RoomInfoLoadinger; a missing child is ignored.
    /// </summary>
    private void set(string id, int count, GameObject p)
    {
        Transform s = p.transform.FindChild("btn_" + id);
        if (null != s)
        {
            s.GetComponent<SYNEVAN.RoomInfoLoadinger>().setUsers(count);
        }
    }


    #endregion


    public void closeWin()
    {
        gameObject.SetActive(false);
    }

    public void clickJoinRoom(GameObject room)
    {
        // The clicked GameObject must carry a RoomInfoLoadinger, and its roomID is what gets
        // joined.
        game.joinRoom(room.GetComponent<SYNEVAN.RoomInfoLoadinger>().roomID);
    }
}
