/*
 * Popup that plays light and star tweens and, on its start button, leaves the current game and
 * then asks to enter another room. Each time it is enabled it finds its child widgets once, hooks
 * the start button, the background mask and the exit_game_10001 network reply, then restarts the
 * tweens; disabling it unhooks all three. The start button sends the exit command and shows
 * loading; when the exit reply carries the current user's id the widget sends the room request and
 * hides itself.
 */
using UnityEngine;
using System.Collections;

public class AdvanceWidget : MonoBehaviour 
{
    #region UI
    private UIButton m_btnStartGame;
    private TweenRotation m_trLight;
    private TweenPosition m_tpStar_1;
    private TweenPosition m_tpStar_2;
    private TweenPosition m_tpStar_3;
    private TweenPosition m_tpStar_4;
    private GameObject m_goMash;
    #endregion

    /// <summary>
    /// Guards set once so child lookup happens on the first enable only, while listeners can be
    /// re-added after each disable.
    /// </summary>
    private bool m_bInitControl = false;
    private bool m_bInitListener = false;

    private void initControl()
    {
        if (m_bInitControl)
            return;

        m_bInitControl = true;
        m_btnStartGame = Extends.findComponent<UIButton>(transform, "btnStartGame");
        m_trLight = Extends.findComponent<TweenRotation>(transform, "imgLight");

        m_tpStar_1 = Extends.findComponent<TweenPosition>(transform, "imgStar_1");
        m_tpStar_2 = Extends.findComponent<TweenPosition>(transform, "imgStar_2");
        m_tpStar_3 = Extends.findComponent<TweenPosition>(transform, "imgStar_3");
        m_tpStar_4 = Extends.findComponent<TweenPosition>(transform, "imgStar_4");

        m_goMash = Extends.findGameObject(transform, "mash");
    }

    private void addListener()
    {
        if (m_bInitListener)
            return;

        m_bInitListener = true;

        NetworkMgr.addNetworkDelegate((int)YZSocket.Constant.GameCid.exit_game_10001, exitRoomCallback);
        // Depends on initControl having run first, since it dereferences the button and mask found
        // there.
        UIEventListener.Get(m_btnStartGame.gameObject).onClick = onClickStartGame;
        UIEventListener.Get(m_goMash).onClick = onClickClose;
    }

    private void removeListener()
    {
        // Clearing the guard lets the next OnEnable register the handlers again.
        m_bInitListener = false;

        NetworkMgr.removeNetworkDelegate((int)YZSocket.Constant.GameCid.exit_game_10001, exitRoomCallback);
        UIEventListener.Get(m_btnStartGame.gameObject).onClick = null;
        UIEventListener.Get(m_goMash).onClick = null;
    }

    private void initData()
    {
        // Tweens are rewound before playing so every reopening starts the animation from its
        // start.
        m_trLight.ResetToBeginning();
        m_trLight.PlayForward();

        m_tpStar_1.ResetToBeginning();
        m_tpStar_1.PlayForward();
        
        m_tpStar_2.ResetToBeginning();
        m_tpStar_2.PlayForward();
        
        m_tpStar_3.ResetToBeginning();
        m_tpStar_3.PlayForward();
        
        m_tpStar_4.ResetToBeginning();
        m_tpStar_4.PlayForward();
    }

    #region event
    private void onClickStartGame(GameObject go)
    {
        exitRoom();
    }

    private void onClickClose(GameObject go)
    {
        // Hiding triggers OnDisable, which also drops the network handler.
        gameObject.SetActive(false);
    }
    #endregion

    #region exit room
    private void exitRoom()
    {
        NetworkMgr.sendNetworkCmd((int)YZSocket.Constant.GameCid.exit_game_10001,new Hashtable());
		WidgetMgr.getInstance().showLoading(true);
    }

    private void exitRoomCallback(LitJson.JsonData data)
    {
        if (null == data)
        {
            YZDebug.Log("AdvanceWidget's exitRoomCallback's data is null");
            return;
        }
        
        // Replies whose uuid is not the current user's are ignored and the widget stays open.
        int uid = Extends.getData<int>(data, "uuid");
        if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
        {
            enterMiddleRoom();
            gameObject.SetActive(false);
        }
    }

    private void enterMiddleRoom()
    {
        Hashtable di = new Hashtable();
        // Room request payload sent with command 10000 after a confirmed exit.
        di.Add("roomtype", 4);
        NetworkMgr.sendNetworkCmd(10000, di);
        WidgetMgr.getInstance().showLoading(true);
    }
    #endregion

    #region engine event
    /// <summary>
    /// Order matters: controls must be found before listeners use them and before tweens are
    /// restarted.
    /// </summary>
    void OnEnable()
    {
        initControl();
        addListener();
        initData();
    }
    
    void OnDisable()
    {
        removeListener();
    }
    #endregion
}
