/*
 * Room entry flow. doEnterRoom or doQuickEnterRoom sends request 10000 with a room type and shows
 * the loading widget. joinGamesCallBack queues each reply, and Update passes one per frame to
 * joinGame. joinGame loads the "game" scene on code 1, opens the recharge query on -99, and on -95
 * shows the top grade prompt with the reply's "param". The subscription exists only while the
 * object is enabled.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using SYNEVAN;

public class joinGameScript : AbstractNetCallback {
	
	/// <summary>
	/// Prevents a second subscription when OnEnable runs again, and an unsubscribe when none was
	/// made.
	/// </summary>
	private bool bInitDelegate = false;

    protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();

    public GameObject loadingWidget;
    public SYNEVAN.TipsWidget tipsWidget;
    public GameObject topGradeWidget;
    public GameObject queryRechargeWidget;
    
    void Awake()
    {
        if(loadingWidget == null || topGradeWidget == null || queryRechargeWidget == null)
        {
            Debug.LogError("there are some object not to set");
        }
    }
    
    void OnEnable()
    {
        addDelegate();
    }
    
    void OnDisable()
    {
        removeDelegate();
    }
    
    void addDelegate()
    {
        if( !bInitDelegate)
        {
            initNetWork();
            sclient.CallBack_Exchange_Enter_Room_Event += joinGamesCallBack;
            bInitDelegate = true;
        }
    }
    
    void removeDelegate()
    {
        if( bInitDelegate)
        {
            sclient.CallBack_Exchange_Enter_Room_Event -= joinGamesCallBack;
            bInitDelegate = false;
        }
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	    if(messageList.Count > 0)
        {
            YZSocket.Message msg = messageList[0];
            joinGame(msg);
            messageList.Remove(msg);
        }
	}
	
	public void doEnterRoom(GameObject o)
	{
        Hashtable table = new Hashtable();
        // The room type is the object's name with "room" removed, so an object named "room3" sends
        // the string "3"; quick entry sends the integer 0 instead.
        table.Add("roomtype",o.name.Replace("room",string.Empty));
        sclient.send(10000,table);
        loadingWidget.SetActive(true);
	}
    
    public void doQuickEnterRoom()
    {
        Hashtable table = new Hashtable();
        table.Add("roomtype",0);
        sclient.send(10000,table);
        
        loadingWidget.SetActive(true);
    }
    
    public void joinGamesCallBack(YZSocket.Message msg)
    {
        messageList.Add(msg);
    }
    
    public void joinGame(YZSocket.Message msg)
    {
        var data = msg.getJData();
        // The reply must contain "code"; any code other than 1, -99 or -95 leaves the loading
        // widget visible.
        int code = Convert.ToInt32(data["code"]);
        if(code == 1)
        {
            // On success, the loading widget stays shown while the scene loads.
            Application.LoadLevelAsync("game");
        }else if(code == -99)
        {
            loadingWidget.SetActive(false);
            NGUITools.Broadcast("takePartInCrystalFinished");
            if(queryRechargeWidget != null)
            {
               // showQueryWidget is called before activation, so the widget's state is already set
               // when it is enabled.
               SYNEVAN.QueryRechargeWidget widget = queryRechargeWidget.GetComponent<SYNEVAN.QueryRechargeWidget>();
               widget.showQueryWidget(0);
               queryRechargeWidget.SetActive(true);
            }
        }else if(code == -95)
        {
            loadingWidget.SetActive(false);
            if(topGradeWidget != null)
            {
                UILabel lbl = topGradeWidget.transform.FindChild("desc").GetComponent<UILabel>();
                lbl.text = "富豪，不要来欺压老百姓呀，携带金币数额超过" + data["param"] + "，是否要去更高级的场次?";
                topGradeWidget.SetActive(true);
            }
        }
    }
	
	IEnumerator initGameSence()
	{
		AsyncOperation asyn = Application.LoadLevelAsync("game");
		yield return asyn;
	}

	public override void netError()
	{
	}
}
