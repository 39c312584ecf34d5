/*
 * Lets the player redeem a gift code: the entered code is sent through sclient, and the reply
 * comes back through a client event. dataCallback only queues each reply, and Update takes one per
 * frame, so all UI changes happen in Update rather than in the callback. A success code updates
 * the shared user info, shows the rewards and clears the input; known failure codes show a message
 * in errorLbl.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using YZSocket;
using SYNEVAN;
using UnityEngine;

public class GiftExchangeScript : AbstractNetCallback
{
	/*
	 * 兑换滚动条挂载脚本
	 */
	public ExchangeRewardScript rewardMgr;
	public UILabel errorLbl;
	public UIInput input;
	bool bInitDelegate = false;

	void Awake()
	{
		initNetWork();
	}

	void OnEnable()
	{
		errorLbl.gameObject.SetActive(false); 
		// The flag keeps the handler from being subscribed twice, and OnDisable removes it, so a
		// disabled panel gets no replies.
		if(!bInitDelegate) {
			bInitDelegate = true;
			sclient.CallBack_Gift_Exchange_Event += dataCallback;
		}
	}

	void OnDisable()
	{
		if(bInitDelegate) {
			sclient.CallBack_Gift_Exchange_Event -= dataCallback;
			bInitDelegate = false;
		}
	}

	List<YZSocket.Message> messageList = new List<YZSocket.Message>();
	public void dataCallback (Message message){
		messageList.Add (message);
	}
	// Use this for initialization
	void Start () {

	}
	Message o = null;
	// Update is called once per frame
	void Update () {
		// Handles at most one queued message per frame; if handling throws, the id and payload are
		// logged and the message is still dropped.
		if (messageList.Count > 0) {
			o = messageList[0];
			messageList.Remove (o);
			try {
				dataCallbackProcess(o);
			} catch (Exception e) {
				Debug.Log(o.cid + " data: " + o.getJData());
				Debug.LogException(e);
			}
		}
	}

	private void dataCallbackProcess(Message msg){
		switch(msg.cid) {
			case (int)MessageID.kGiftExchange:
			{
				rewardCallBack(msg.getJData());
				break;
			}

		}
	}

	private void rewardCallBack(JsonData data) {
		int nCode = data ["code"].ToInt32();
		if (nCode == 1) {
			//将服务器返回的奖励数据刷新到我们本地数据库中
			if(data["user"] != null){
				UserInfo userInfo = UserInfo.getInstance ();
				userInfo.updateUserInfoByJson(data["user"]);
			}
			if (data["results"] != null) {
				rewardMgr.showWithJson (data ["results"]);
			}
			errorLbl.gameObject.SetActive (false);
			input.value = null;
		} else if (nCode == -210) {
			errorLbl.text = "抱歉，您输入的兑换码错误！";
			errorLbl.gameObject.SetActive(true);
		}else if (nCode == -211) {
			errorLbl.text = "此兑换码已被使用！";
			errorLbl.gameObject.SetActive(true);
		}else if (nCode == -213) {
			errorLbl.text = "您已领取过此类礼包，无法重复领取哦！";
			errorLbl.gameObject.SetActive(true);
		}else if (nCode == -212) {
			errorLbl.text = "抱歉，领取失败，请重试！";
			errorLbl.gameObject.SetActive(true);
		}
	}
	
	public void Click_do_reward (){
		string text = input.value;
		//检验下是否输入兑换码
		if (string.IsNullOrEmpty (text)) {
			errorLbl.text = "亲，兑换码还没填写哦!";
			errorLbl.gameObject.SetActive(true);
			return;
		}
		
		Hashtable ht = new Hashtable ();
		ht.Add ("id", text);
		sclient.send ((int)MessageID.kGiftExchange, ht);
	}

	/// <summary>
	/// 网络连接异常处理回调
	/// </summary>
	public override void netError(){}
}
