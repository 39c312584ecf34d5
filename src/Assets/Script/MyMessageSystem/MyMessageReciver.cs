/*
 * Receives network replies for message gift claims and message reports, queues them, and handles
 * one per frame in Update. Handlers are attached to sclient while the component is enabled and
 * detached on disable, and bInitDelegate keeps them from being added twice. A gift reply is
 * forwarded as JSON to on_Get_Message_Gift_CallBack, which MyMessageWidgetScript assigns; replies
 * with command 2013 are accepted but do nothing. getMessageReward and reportMessage each send a
 * request carrying the message id.
 */
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using LitJson;
using UnityEngine;

/// <summary>
/// recive：系统消息接受者
/// </summary>
public class MyMessageReciver : AbstractNetCallback
{
    public delegate void On_GET_MESSAGE_GIFT_CallBack(LitJson.JsonData data);
    public On_GET_MESSAGE_GIFT_CallBack on_Get_Message_Gift_CallBack;

    private bool bInitDelegate = false;
    private List<Message> messageList = new List<Message>();
    private Message o;

    void Awake()
    {
        // Unity runs Awake before OnEnable, so initNetWork from the base class runs before
        // addDelegate subscribes to sclient.
        initNetWork();
    }

    void OnEnable()
    {
        addDelegate();
    }

    void OnDisable()
    {
        removeDelegate();
    }

    private void addDelegate()
    {
        if (!bInitDelegate)
        {
            bInitDelegate = true;
            // Both events feed the same queue, and dataCallbackProcess tells them apart by cid.
            sclient.CallBack_Get_Message_Gift_Event += this.dataCallback;
            sclient.CallBack_Message_Report_Event += this.dataCallback;
        }
    }

    private void removeDelegate()
    {
        if(bInitDelegate)
        {
            sclient.CallBack_Get_Message_Gift_Event -= this.dataCallback;
            sclient.CallBack_Message_Report_Event -= this.dataCallback;
            bInitDelegate = false;
        }
    }

    public void dataCallback(Message message)
    {
        // Only queues the message; the work happens later in Update.
        messageList.Add(message);
    }

    void Start()
    {

    }

    void Update()
    {
        if (messageList.Count > 0)
        {
            // At most one message is taken per frame, oldest first, so a burst of three replies
            // takes three frames.
            o = messageList[0];
            messageList.Remove(o);

            try
            {
                dataCallbackProcess(o);
            }
            catch (System.Exception e)
            {
                // A failing handler logs the command id and payload, and that message is dropped
                // so later ones still run.
                Debug.Log(o.cid + " data: "+o.getJData());
                Debug.LogException(e);
            }
        }
    }

    private void dataCallbackProcess(Message msg)
    {
        switch (msg.cid)
        {
            case (int)SYNEVAN.HandleID.RECEIVE_MESSAGE_GIFT:
                if (on_Get_Message_Gift_CallBack != null)
                {
                    on_Get_Message_Gift_CallBack(msg.getJData() );
                }
                break;
            case 2013:
                break;
            default:
                break;
        }
    }

    public void getMessageReward(long id)
    {        
        Hashtable request = new Hashtable();
        request.Add("msgid", id);
        // The request is a Hashtable with key msgid, sent under the same command id that
        // dataCallbackProcess matches for gift replies.
        sclient.send((int)SYNEVAN.HandleID.RECEIVE_MESSAGE_GIFT, request);
    }

    public void reportMessage(long id)
    {
        Hashtable request = new Hashtable();
        request.Add("msgid", id);
        sclient.send(2013, request);
    }

    override public void netError()
    {
        
    }
}
