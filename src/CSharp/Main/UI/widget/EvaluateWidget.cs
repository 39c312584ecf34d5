/*
 * Collects a star rating and a text message, sends them over the socket client as command 2015,
 * and shows the server's reply as a tip. Replies come in through dataCallback, which only queues
 * them. Update then takes one queued message per frame and handles it, so every UI change happens
 * in Update. Event handlers are subscribed in OnEnable and removed in OnDisable, and a flag makes
 * sure each is added only once. The loading widget is shown when a request goes out and hidden
 * when the reply is handled or the widget is disabled.
 */
using UnityEngine;
using YZSocket;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using SYNEVAN;

public class EvaluateWidget : AbstractNetCallback
{
    /// <summary>
    /// Star picker; whatever getClickWhichStar returns is sent as "starnum".
    /// </summary>
    public ClickStarsScript clickStarsScript;

    public UIInput input;
    public UIButton butSubmit;
    public GameObject loadingWidget;
    /// <summary>
    /// True while the handlers are subscribed; it makes repeated OnEnable/OnDisable calls add or
    /// remove them only once.
    /// </summary>
    private bool bInitDelegate;
    /// <summary>
    /// Replies queued by dataCallback and drained one per frame by Update.
    /// </summary>
    private List<YZSocket.Message> messageList = new List<YZSocket.Message>();

    void Start()
    {
        //注册发送评价按钮点击事件
        EventDelegate onSubmitClick = new EventDelegate(this, "submit"); 
        // Start runs once per component, so the submit handler is not added twice across
        // enable/disable cycles.
        butSubmit.onClick.Add(onSubmitClick);
    }

    /// <summary>
    /// 发送评价
    /// </summary>
    public void submit()
    {
        // Only a fully empty input is rejected; whitespace-only text passes and is sent.
        if (input.value == string.Empty)
        {          
            SYNEVAN.TipsWidget.showTip("您没有输入任何内容");
            return;
        }

        sendEvaluateContent();
        Debug.Log("发送评价内容");
    }

    private void addDelegate()
    {
        if (!bInitDelegate)
        {
            this.initNetWork();
            Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(this.connectCallback);
            Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(this.disconnectCallback);
            sclient.CallBack_SubmitEvaluate_Event += new global::YZSocket.Constant.CallBack_SubmitEvaluate_Delegate(dataCallback);
            bInitDelegate = true;
        }
    }

    private void removeDelegate()
    {
        if (bInitDelegate)
        {
            // A new delegate instance still removes the earlier subscription, because delegate
            // equality compares target and method.
            Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(this.connectCallback);
            Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(this.disconnectCallback);
            sclient.CallBack_SubmitEvaluate_Event -= new global::YZSocket.Constant.CallBack_SubmitEvaluate_Delegate(dataCallback);

            bInitDelegate = false;
        }
    }

    void OnEnable()
    {        
        addDelegate();
    }

    private void OnDisable()
    {
        // Once unsubscribed, replies that arrive while hidden are not queued, so the overlay is
        // hidden here or it would stay up until the next open.
        removeDelegate();
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(false);
        }
    }

    private void Update()
    {
        if (messageList.Count > 0)
        {
            // Only the head message is handled per frame; three queued replies take three frames.
            YZSocket.Message msg = messageList[0];
            handleUIMessage(msg);
            // Remove finds the first matching reference, which is index 0.
            messageList.Remove(msg);
        }
    }

    private void sendEvaluateContent()
    {
        Hashtable ht = new Hashtable();
        ht.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
        ht.Add("starnum", clickStarsScript.getClickWhichStar());
        ht.Add("content", input.value);
        // The reply carrying the same cid, 2015, is the one dataCallback queues and
        // handleUIMessage handles.
        sclient.send(2015, ht);
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(true);
        }
    }

    private void handleUIMessage(YZSocket.Message msg)
    {
        switch (msg.cid)
        {
            case 2015:
                {
                    YZDebug.Log("send evaluate content call back");
                    sendEvaluateContentCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
                }
            default: break;
        }

    }

    private void sendEvaluateContentCallback(JsonData data)
    {
        // A reply with no data or no code shows no tip, but handleUIMessage still hides the
        // loading widget afterwards.
        if (data == null || data["code"] == null)
        {
            return;
        }
        // Codes 1, 0, -420 and -421 each show their own tip; any other value shows nothing.
        int code = ConvertUtil.ToInt32(data["code"]);
        switch (code)
        {
            case 1:
                {
                    SYNEVAN.TipsWidget.showTip("评价成功，感谢您的参与");
                    break;
                }
            case 0:
                {
                    SYNEVAN.TipsWidget.showTip("评价失败");
                    break;
                }
            case -420:
                {
                    SYNEVAN.TipsWidget.showTip("您今天已经评价过了");
                    break;
                }
            case -421:
                {
                    SYNEVAN.TipsWidget.showTip("您今天没有寻求客服服务");
                    break;
                }
            default: break;
        }
    }

    public void dataCallback(YZSocket.Message msg)
    {
        Debug.Log("Friend msg.cid:" + msg.cid);
        // Only cid 2015 is queued; every other message is dropped here.
        switch (msg.cid)
        {
            case 2015:
                {
                    messageList.Add(msg);
                    break;
                }           
            default: break;
        }
    }

    public override void netError()
    {

    }

    public void connectCallback(bool success, Erro_Socket error, string exception)
    {
    }

    public void disconnectCallback(bool success, Erro_Socket error, string exeption)
    {
    }
}
